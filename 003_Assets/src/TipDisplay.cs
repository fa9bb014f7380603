/*
 * Shows one tip line on screen and hides it either by fading its CanvasGroup or at once. Show,
 * Hide and HideDirectly each first cancel the pending timed Hide and any running fade, so an older
 * timer or fade cannot hide a newer tip. Awake hides the tip at start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 屏幕提示条：Show 显示文字（可指定秒数后自动隐藏），Hide 渐隐，HideDirectly 立即隐藏
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class TipDisplay : MonoBehaviour
{
    public static TipDisplay instance { get; private set; }
    public bool isShow { get; private set; }

    public Text tipLabel;
    public float fadeTime = 0.25f;

    CanvasGroup m_CanvasGroup;

    void Awake()
    {
        instance = this;
        m_CanvasGroup = GetComponent<CanvasGroup>();
        HideDirectly();
    }

    /// <summary>
    /// showTime 不大于0时一直显示，直到 Hide
    /// </summary>
    public void Show(string text, float showTime = 0)
    {
        CancelInvoke("Hide");
        m_CanvasGroup.DOKill();
        m_CanvasGroup.alpha = 1;
        tipLabel.text = text;
        isShow = true;
        gameObject.SetActive(true);
        if (showTime > 0)
        {
            Invoke("Hide", showTime);
        }
    }

    public void Hide()
    {
        CancelInvoke("Hide");
        isShow = false;
        m_CanvasGroup.DOKill();
        // isShow is already false during the fade. The fade runs on unscaled time, and
        // HideDirectly deactivates the object when it ends.
        m_CanvasGroup.DOFade(0, fadeTime).SetUpdate(true).OnComplete(HideDirectly);
    }

    public void HideDirectly()
    {
        CancelInvoke("Hide");
        m_CanvasGroup.DOKill();
        isShow = false;
        gameObject.SetActive(false);
    }
}
