/*
 * Runs the dialog box for story talks; Show and Hide fade its CanvasGroup. UiPlayTalkAction
 * chooses the portrait slot from the talk's head position and ends the previous speaker if the
 * slot changed. It then starts the new speaker and a coroutine that reveals the text. isPlaying is
 * set when a talk starts and cleared only by Hide, while CanSkipToNextAction turns true once the
 * full text is shown. Hide also stops the text coroutine and ends the current portrait's talk.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 故事模式的对话框：TalkAction 开始时显示，逐字播放对话并让说话者的头像开始说话，停止时隐藏
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class TalkMsgUI : MonoBehaviour
{
    public static TalkMsgUI instance { get; private set; }
    public bool isShow { get; private set; }
    /// <summary>
    /// 正在播放一段对话
    /// </summary>
    public bool isPlaying { get; private set; }
    /// <summary>
    /// 当前对话已全部显示
    /// </summary>
    public bool CanSkipToNextAction { get; set; }

    public Text talkerNameLabel;
    public Text talkTextLabel;
    /// <summary>
    /// 按 TalkerHeadPortraitPosition 排列的头像：左、右
    /// </summary>
    public TalkPortraitUIController[] portraits;
    public float fadeTime = 0.25f;

    CanvasGroup m_CanvasGroup;
    TalkPortraitUIController m_CurrentPortrait;

    void Awake()
    {
        instance = this;
        m_CanvasGroup = GetComponent<CanvasGroup>();
        m_CanvasGroup.alpha = 0;
    }

    public void Show()
    {
        isShow = true;
        m_CanvasGroup.DOKill();
        m_CanvasGroup.DOFade(1, fadeTime);
    }

    public void Hide(float delay)
    {
        isShow = false;
        isPlaying = false;
        StopAllCoroutines();
        if (m_CurrentPortrait != null)
        {
            m_CurrentPortrait.EndTalk();
            m_CurrentPortrait = null;
        }
        m_CanvasGroup.DOKill();
        m_CanvasGroup.DOFade(0, fadeTime).SetDelay(delay);
    }

    public void UiPlayTalkAction(TalkAction action)
    {
        TalkModel model = action.TalkModel;
        CharacterModel character = CharacterManager.instance.FindCharacterModelById(model.TalkerID);
        // The head position's enum value indexes portraits, so the array needs a controller for
        // each value.
        TalkPortraitUIController portrait = portraits[(int)model.HeadPortraitPosition];
        if (m_CurrentPortrait != null && m_CurrentPortrait != portrait)
        {
            m_CurrentPortrait.EndTalk();
        }
        m_CurrentPortrait = portrait;
        portrait.StartTalk(character);
        talkerNameLabel.text = character.Name;

        isPlaying = true;
        CanSkipToNextAction = false;
        StopAllCoroutines();
        StartCoroutine(PlayText(model.TalkText));
    }

    /// <summary>
    /// 以每秒 TalkAction.ShowSpeedPerSecond 个字逐字显示
    /// </summary>
    IEnumerator PlayText(string text)
    {
        // shownCount is a float so that partial progress carries across frames. At a speed of 20
        // per second and 60 fps it grows by about 0.33 a frame, adding one character every third
        // frame.
        for (float shownCount = 0; shownCount < text.Length; shownCount += TalkAction.ShowSpeedPerSecond * Time.deltaTime)
        {
            talkTextLabel.text = text.Substring(0, (int)shownCount);
            yield return null;
        }
        talkTextLabel.text = text;
        CanSkipToNextAction = true;
    }
}
