/*
 * Each frame, writes the mouse's normalized offset from the screen centre into the static
 * mouseOffset. Each axis has a magnitude from 0 to 1. The x value is positive left of centre and
 * negative right of it, and the y value is positive below centre and negative above it.
 */
using UnityEngine;

/// <summary>
/// 鼠标位置偏移
/// 由于屏幕中间为(0,0)，上左为(-1,1)
/// Max偏移位置为(1,1)
/// </summary>
public class MouseOffsetProvider : MonoBehaviour {
    /// <summary>
    /// Static and shared by all instances, so every active instance writes the same vector.
    /// </summary>
    private static Vector2 m_MouseOffset = new Vector2();
    public static Vector2 mouseOffset
    {
        get
        {
            return m_MouseOffset;
        }
    }


    private float m_MouseX;     //记录最新的偏移鼠标位置
    private float m_MouseY;     //记录最新的偏移鼠标位置

    private float m_HorMoveRate;  //横向移动的比率
    private float m_VerMoveRate;  //竖向移动的比率

    private float m_HorDis;       //水平方向屏幕上到鼠标的距离
    private float m_VerDis;       //垂直方向屏幕上到鼠标的距离
    private void Update()
    {
        Vector2 screenCenter = new Vector2(Screen.width, Screen.height) * 0.5f;

        // Distance from the mouse to the line through the centre and (centre.x, 0), divided by
        // half the width. On a 1920-wide screen, a distance of 480 gives 0.5.
        m_HorDis = CommonTools.DisPoint2Line(Input.mousePosition, screenCenter, new Vector2(screenCenter.x, 0)) / screenCenter.x;       
        m_VerDis = CommonTools.DisPoint2Line(Input.mousePosition, screenCenter, new Vector2(0, screenCenter.y)) / screenCenter.y;

        // Caps the value at 1 when the mouse is past the screen edge.
        m_HorDis = Mathf.Clamp01(m_HorDis);
        m_VerDis = Mathf.Clamp01(m_VerDis);

        Vector2 disVec = (Vector2)Input.mousePosition - screenCenter;

        // The mouse at x = 1440 on a 1920-wide screen has disVec.x = 480 > 0, which gives -0.5.
        m_HorMoveRate = disVec.x <= 0 ? m_HorDis : -m_HorDis;
        m_VerMoveRate = disVec.y <= 0 ? m_VerDis : -m_VerDis;

        m_MouseOffset.Set(m_HorMoveRate, m_VerMoveRate);
    }
}
