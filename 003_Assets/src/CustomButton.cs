/*
 * A Button that raises OnDoStateTransition, with the state cast to int, after the base visuals
 * change, and shows a settable name on its first child Text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CustomButton : Button {

	public event Action<int, bool> OnDoStateTransition;


	private Text m_NameLabel;
	public Text nameLabel {
		get {
			// Looked up on first use and then cached.
			return m_NameLabel ?? (m_NameLabel = GetComponentInChildren<Text>());
		}
	}


	private string m_ButtonName;
	public string buttonName {
		get {
			return m_ButtonName;
		}
		set {
			m_ButtonName = value;
			nameLabel.text = m_ButtonName;
		}
	}


	protected override void DoStateTransition(Selectable.SelectionState state, bool instant) {
		base.DoStateTransition(state, instant);
		
		if (OnDoStateTransition != null) {
			OnDoStateTransition((int)state, instant);
		}
	}
}
