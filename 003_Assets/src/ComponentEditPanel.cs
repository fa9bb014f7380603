/*
 * Shows one panel over the part being edited. Show stores the part and turns the panel on, and
 * Update moves the panel to the part's screen position every frame. The child buttons rotate that
 * part, chosen by button name. Hide clears the part, so clicks after hiding do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class ComponentEditPanel : MonoBehaviour {

	public static ComponentEditPanel instance;



	[HideInInspector]
	public ComponentBase currentEditComponent;

	private List<Button> m_AllButtons = new List<Button>();

	void Awake() {
		instance = this;
		configButton();
	}

	void Start() {
		Hide();
	}
 
	void configButton() {
		m_AllButtons.AddRange(transform.GetComponentsInChildren<Button>());
		foreach (Button button in m_AllButtons) {
			button.extendOnClick(ButtonAction);
		}
	}

	void ButtonAction(Button sender) {
		if (currentEditComponent == null) {
			return;
		}

		// Buttons are matched by their GameObject name, and any other name is ignored.
		switch (sender.name) {
			case "RotatingClockwise":
				currentEditComponent.ChangeFacingDirection(true);
				break;
			case "RotatingAnticlockwise":
				currentEditComponent.ChangeFacingDirection(false);
				break;
		}
	}



	void Update() {
		if (currentEditComponent) {
			// 计算面板的位置
			transform.position = Camera.main.WorldToScreenPoint(currentEditComponent.transform.position);
		}
	}


	public void Show(ComponentBase current) {
		gameObject.SetActive(true);
		currentEditComponent = current;

		foreach (Button button in m_AllButtons) {
			button.gameObject.SetActive(current.ShowRoteButtons);
		}
	}



	public void Hide() {
		currentEditComponent = null;

		gameObject.SetActive(false);
	}


}
