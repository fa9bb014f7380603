/*
 * Lets the user drag out a screen rectangle with the left mouse button and passes it to a callback
 * on release. Init sets the colour and the callback and turns drawing on; Reset turns drawing off
 * and drops the callback. While drawing is on, Update starts a drag on a left press that is not
 * over UI. It then fits the image to the rectangle each frame, and on release hides the image and
 * invokes the callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 框选器：按住左键拖出一个屏幕矩形，松开时把矩形交给回调
/// </summary>
public class RectSelector : MonoBehaviour
{
    public static RectSelector instance { get; private set; }

    /// <summary>
    /// 显示框选范围的图片
    /// </summary>
    public Image rectImage;

    /// <summary>
    /// 是否可以框选
    /// </summary>
    [HideInInspector]
    public bool canDraw;

    private Action<Rect> m_OnDrawEnd;
    private bool m_IsDrawing;
    private Vector2 m_StartPos;

    void Awake()
    {
        instance = this;
        ShowRect(false);
    }

    /// <summary>
    /// 开始框选模式
    /// </summary>
    public void Init(Color color, Action<Rect> onDrawEnd)
    {
        m_OnDrawEnd = onDrawEnd;
        if (rectImage != null)
        {
            rectImage.color = color;
        }
        canDraw = true;
    }

    /// <summary>
    /// 退出框选模式
    /// </summary>
    public void Reset()
    {
        canDraw = false;
        m_IsDrawing = false;
        m_OnDrawEnd = null;
        ShowRect(false);
    }

    void Update()
    {
        if (!canDraw)
        {
            // Turning canDraw off in the middle of a drag cancels it without calling back.
            m_IsDrawing = false;
            ShowRect(false);
            return;
        }
        if (Input.GetMouseButtonDown(MouseKeyCode.leftBtn) && !EventSystem.current.IsPointerOverGameObject())
        {
            m_IsDrawing = true;
            m_StartPos = Input.mousePosition;
            ShowRect(true);
        }
        if (!m_IsDrawing)
        {
            return;
        }
        Vector2 mousePos = Input.mousePosition;
        // Min and Abs keep the rectangle valid whatever the drag direction. A drag from (100, 50)
        // to (40, 80) gives x 40, y 50, width 60 and height 30.
        Rect rect = new Rect(Mathf.Min(m_StartPos.x, mousePos.x), Mathf.Min(m_StartPos.y, mousePos.y),
            Mathf.Abs(mousePos.x - m_StartPos.x), Mathf.Abs(mousePos.y - m_StartPos.y));
        if (rectImage != null)
        {
            rectImage.rectTransform.position = rect.center;
            rectImage.rectTransform.sizeDelta = rect.size;
        }
        if (Input.GetMouseButtonUp(MouseKeyCode.leftBtn))
        {
            m_IsDrawing = false;
            ShowRect(false);
            if (m_OnDrawEnd != null)
            {
                m_OnDrawEnd(rect);
            }
        }
    }

    void ShowRect(bool show)
    {
        if (rectImage != null)
        {
            rectImage.gameObject.SetActive(show);
        }
    }
}
