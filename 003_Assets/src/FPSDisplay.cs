/*
 * Shows a frames-per-second readout in the Text on the same object, on by default only outside
 * release builds. While shown, Update counts frames and, once more than updateInterval real
 * seconds pass, turns the count into a rate and starts a new window; the label is rewritten every
 * frame with the last rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    private float m_LastInterval;
    private int m_Frames;
    private float m_Fps;

    public float updateInterval = 0.5f;

    private Text m_Label;

    public static FPSDisplay instance
    {
        get;
        private set;
    }

    void Awake()
    {
        instance = this;
    }

    private bool m_IsShow = false;

    public bool isShow
    {
        get { return m_IsShow; }
        set 
        {
            m_IsShow = value;
            this.m_Label.enabled = m_IsShow; 
        }
    }

    void Start()
    {
        m_Label = GetComponent<Text>();
        m_LastInterval = Time.realtimeSinceStartup;
        m_Frames = 0;

        if (GameConfig.IsReleaseVersion())
        {
            isShow = false;
        }
        else
        {
            isShow = true;
        }
    }

    void Update()
    {
        if (m_IsShow)
        {
            ++m_Frames;

            if (Time.realtimeSinceStartup > m_LastInterval + updateInterval)
            {
                // Example: 31 frames over 0.52 s gives about 59.6, which "f0" shows as 60.
                m_Fps = m_Frames / (Time.realtimeSinceStartup - m_LastInterval);
                m_Frames = 0;
                m_LastInterval = Time.realtimeSinceStartup;
            }

            m_Label.text = "FPS:" + m_Fps.ToString("f0");
        }
    }
}
