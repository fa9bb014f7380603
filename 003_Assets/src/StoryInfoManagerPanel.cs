/*
 * Story info panel that starts fully transparent. UiPlayTalkAction sets its text, and
 * SetInfoPanelShow fades it in or out after a delay. The running tween is killed first, so a later
 * call overrides an earlier fade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 故事模式的信息面板，由 InfoAction 打开、显示文字并关闭
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class StoryInfoManagerPanel : MonoBehaviour
{
    public static StoryInfoManagerPanel instance { get; private set; }

    public Text infoLabel;
    public float fadeTime = 0.25f;

    CanvasGroup m_CanvasGroup;

    void Awake()
    {
        instance = this;
        m_CanvasGroup = GetComponent<CanvasGroup>();
        m_CanvasGroup.alpha = 0;
    }

    public void UiPlayTalkAction(InfoModel model)
    {
        infoLabel.text = model.TalkText;
    }

    public void SetInfoPanelShow(bool isShow, float delay)
    {
        m_CanvasGroup.DOKill();
        m_CanvasGroup.DOFade(isShow ? 1 : 0, fadeTime).SetDelay(delay);
    }
}
