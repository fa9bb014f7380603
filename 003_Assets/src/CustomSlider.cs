/*
 * A Slider that writes its value into a child ValueLabel Text in one of three formats, refreshing
 * on each value change and whenever the style is set, with a child NameLabel for its name.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomSlider : Slider {

	private Text m_NameLabel;
	public Text nameLabel {
		get {
			return m_NameLabel ?? (m_NameLabel = transform.Find("NameLabel").GetComponent<Text>());
		}
	}


	private string m_SliderName;
	public string sliderName {
		get {
			return m_SliderName;
		}
		set {
			m_SliderName = value;
			nameLabel.text = m_SliderName;
		}
	}


	private Text m_ValueLabel;
	public Text valueLabel {
		get {
			return m_ValueLabel ?? (m_ValueLabel = transform.Find("ValueLabel").GetComponent<Text>());
		}
	}


	private SliderDisplayStyle m_DisplayStyle = SliderDisplayStyle.Percent;
	public SliderDisplayStyle displayStyle {
		get { return m_DisplayStyle; }
		set { m_DisplayStyle = value;	SetTextByDisplayStyle(); }
	}


	public int decimalPrecision = 1;


	protected override void Awake() {
		base.Awake();

		// Assigning the property to itself runs the setter, so the label shows the starting value
		// before any change.
		displayStyle = displayStyle;
		onValueChanged.AddListener((value) => {
			SetTextByDisplayStyle();
		});
	}


	/// <summary>
	/// For value 42.7 and max 100: Percent shows 42% (truncated), Decimal with precision 1 shows
	/// 42.7, and Rate shows 43/100 (rounded).
	/// </summary>
	void SetTextByDisplayStyle() {
		switch (m_DisplayStyle) {
			case SliderDisplayStyle.Decimal:
				valueLabel.text = value.ToString("F" + decimalPrecision);
				break;
			case SliderDisplayStyle.Percent:
				valueLabel.text = (int)value + "%";
				break;
			case SliderDisplayStyle.Rate:
				valueLabel.text = value.ToString("F0") + "/" + maxValue.ToString("F0");
				break;
		}
	}
}
