/*
 * Shows two radial fill images driven by two progress values, plus a text label. Each setter
 * clamps its value to 0..1, writes it to its image's fillAmount, hides the label when the first
 * value is zero and writes the first value as text in the chosen display mode. With mode None the
 * label text is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ValueLabelDisplayMode
{
    Percentage,
    Decimal,
    None
}

public class CircleProgressBar : MonoBehaviour 
{
	public Image progressImage;
    public Image progressImage2;

    public Text nameLabel;
    public Text progressLabel;

    [SetProperty("value")]
    [SerializeField]
    private float m_Value;
    public float value
    {
        get
        {
            return m_Value;
        } 
        set
        {
            m_Value = value;

            // Out-of-range input is clamped, so 1.3 gives a full fill and -0.2 an empty one.
            m_Value = Mathf.Clamp01(m_Value);
            progressImage.fillAmount = m_Value;
            progressLabel.enabled = m_Value == 0 ? false : true;

            switch (valueDisplayMode)
            {
                // P0 multiplies by 100 and rounds to a whole percent, so 0.456 shows as 46
                // percent, while F2 shows 0.46.
                case ValueLabelDisplayMode.Percentage:
                    progressLabel.text = m_Value.ToString("P0");
                    break;
                case ValueLabelDisplayMode.Decimal:
                    progressLabel.text = m_Value.ToString("F2");
                    break;
            }
        }
    }

    [SetProperty("value2")]
    [SerializeField]
    private float m_Value2;
    public float value2
    {
        get
        {
            return m_Value2;
        }
        set
        {
            m_Value2 = value;

            m_Value2 = Mathf.Clamp01(m_Value2);
            progressImage2.fillAmount = m_Value2;
            progressLabel.enabled = m_Value == 0 ? false : true;

            switch (valueDisplayMode)
            {
                case ValueLabelDisplayMode.Percentage:
                    progressLabel.text = m_Value.ToString("P0");
                    break;
                case ValueLabelDisplayMode.Decimal:
                    progressLabel.text = m_Value.ToString("F2");
                    break;
            }
        }
    }

    /// <summary>
    /// Read by both setters, so changing the mode only affects the label on the next value
    /// assignment.
    /// </summary>
    public ValueLabelDisplayMode valueDisplayMode = ValueLabelDisplayMode.Percentage;
}
