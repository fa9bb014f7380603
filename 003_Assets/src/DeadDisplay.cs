/*
 * A death screen reached through a static instance; it is hidden in Awake, and Show turns it on
 * with the cause text.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DeadDisplay : MonoBehaviour {

	[SerializeField] private Text m_Label;
	[SerializeField] private Text m_DescLabel;


	public static DeadDisplay instance { get; private set; }

	void Awake() {
		instance = this;

		Hide();
	}

	public void Show(string desc) {
		gameObject.SetActive(true);
		m_DescLabel.text = desc;
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
