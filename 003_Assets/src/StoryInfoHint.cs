/*
 * Shows a story message at full opacity, then after time + delay seconds fades it out over
 * fadeTime and deactivates the object. Any earlier fade is killed first, so a new message restarts
 * the timing. The hint starts hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 故事模式的信息提示：显示一段文字，一段时间后渐隐
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class StoryInfoHint : MonoBehaviour
{
    public static StoryInfoHint instance { get; private set; }

    public Text messageLabel;

    CanvasGroup m_CanvasGroup;

    void Awake()
    {
        instance = this;
        m_CanvasGroup = GetComponent<CanvasGroup>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示 msg，time + delay 秒后用 fadeTime 秒渐隐并隐藏
    /// </summary>
    public void ShowMessage(string msg, float time, float delay, float fadeTime)
    {
        messageLabel.text = msg;
        gameObject.SetActive(true);
        m_CanvasGroup.DOKill();
        m_CanvasGroup.alpha = 1;
        m_CanvasGroup.DOFade(0, fadeTime).SetDelay(time + delay).OnComplete(() => gameObject.SetActive(false));
    }
}
