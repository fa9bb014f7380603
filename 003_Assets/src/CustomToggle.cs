/*
 * A Toggle whose toggleName setter writes into its child NameLabel Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomToggle : Toggle {

	private Text m_ValueLabel;

	public string toggleName {
		set {
			transform.Find("NameLabel").GetComponent<Text>().text = value;
		}
	}

	protected override void Awake() {
		base.Awake();
	}

}
