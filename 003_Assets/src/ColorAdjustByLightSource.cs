/*
 * Darkens an Image by its distance from a light source: the gray level falls linearly from 1 at
 * distance zero to minLightness at one screen height away, and stays at minLightness beyond that.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorAdjustByLightSource : MonoBehaviour 
{
    public Transform lightSource;
    private float m_Distance;
    private Image m_TargetImage;
    private float m_ScreenHeight;

    private float m_K;
    private float m_B;
    private float m_Ratio;
    
    [Range(0f, 1f)]
    public float minLightness = 0.7f;

	void Start () 
    {
        m_TargetImage = GetComponent<Image>();
        m_ScreenHeight = Screen.height;

        m_B = 1;
        // Example: with a 1080-pixel screen and minLightness 0.7, the slope is -0.3/1080, so at
        // 540 pixels away the ratio is 0.85. The screen height is read only once, in Start.
        m_K = (minLightness - m_B) / m_ScreenHeight;
    }

    void Update()
    {
        if (lightSource == null)
        {
            return;
        }
        m_Distance = Vector2.Distance(lightSource.position, transform.position);
        m_Ratio = Mathf.Max(m_K * m_Distance + m_B, minLightness);
        m_TargetImage.color = new Color(m_Ratio, m_Ratio, m_Ratio);
    }
}
