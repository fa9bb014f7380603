using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 挂载到按钮上，提供按钮音效支持
/// </summary>
public class ButtonAudioProvider : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    /// <summary>
    /// 是否主界面开始按钮
    /// </summary>
    public bool isStartButton;//开始按钮音效特殊

    /// <summary>
    /// The m_ attach button.
    /// </summary>
    private Button m_AttachButton;

    // Use this for initialization
    void Awake()
    {
        m_AttachButton = GetComponent<Button>();
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (m_AttachButton.interactable)
        {
            AudioManager.instance.Play2DSE(SE.mouseover);
        }
    }

    /// <summary>
    /// Raises the pointer click event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_AttachButton.interactable && eventData.button == PointerEventData.InputButton.Left)
        {
            if (!isStartButton)
            {
                AudioManager.instance.Play2DSE(SE.mouseclick);
            }
            else
            {
                AudioManager.instance.Play2DSE(SE.mouseclick_start);
            }
        }
    }
}
