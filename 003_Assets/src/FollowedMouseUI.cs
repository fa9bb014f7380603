/*
 * Eases a RectTransform toward its starting anchored position shifted by
 * MouseOffsetProvider.mouseOffset times maxOffset, using SmoothDamp capped at speed 100. Following
 * starts only once Invoke calls Enable after enableDelay seconds.
 */
using UnityEngine;

public class FollowedMouseUI : MonoBehaviour
{
	public float enableDelay = 0.45f;

	private RectTransform m_Rect;
    private Vector2 m_InitPos;
	public float animationTime = 0.25f;

	public float maxOffset = 5;
    private bool m_Active;

	private void Start()
	{
        m_Active = false;

        m_Rect = GetComponent<RectTransform>();
		m_InitPos = m_Rect.anchoredPosition;

		Invoke("Enable", enableDelay);
	}

    private void Enable() { m_Active = true; }

    private Vector2 m_Velocity;

	private void Update()
	{
		if (m_Active)
		{
			m_Rect.anchoredPosition = Vector2.SmoothDamp(m_Rect.anchoredPosition, m_InitPos + MouseOffsetProvider.mouseOffset * maxOffset, ref m_Velocity, animationTime, 100f, Time.deltaTime);
		}
	}
}
