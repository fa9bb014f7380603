/*
 * Drives a full-screen black overlay built from CanvasGroups: a background layer, an end layer and
 * a chapter-title layer. Each public method picks which layers are active, sets or fades their
 * alpha, and deactivates them again in fade-out callbacks so they stop covering the screen. The
 * static instance is assigned in Awake, so callers can only use it after this object has awoken.
 * Background fades are preceded by DOKill so an older tween still running cannot override the new
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System; 

public class BlackScreen : MonoBehaviour 
{
    public static BlackScreen instance { get; private set; }

    public CanvasGroup background;
    public CanvasGroup end;
    public Text titleLabel;
    public CanvasGroup titleCanvasGroup;

    void Awake()
    {
        instance = this;
        // Starts fully transparent and inactive, so the first SetScreenBlack(true) fades in from
        // zero.
        background.alpha = 0;

        background.gameObject.SetActive(false);
        end.gameObject.SetActive(false);
        titleCanvasGroup.gameObject.SetActive(false);
    }

    public void SetScreenBlack(bool isBlack)
    {
        titleCanvasGroup.gameObject.SetActive(false);
        // Stops any tween still running on the background, so a quick black-then-clear sequence
        // does not end with both fades fighting.
        background.DOKill();
        if (isBlack)
        {
            background.gameObject.SetActive(true);
            this.background.FadeIn(0.25f);
        }
        else
        {
            // The object is deactivated only in the completion callback, so the fade-out can play
            // to the end first.
            this.background.FadeOut(0.25f, () =>
            {
                background.gameObject.SetActive(false);
            });
        }

    }

    public void ShowEnd(float fadeInTime = 0.25f, float delay = 0)
    {
        titleCanvasGroup.gameObject.SetActive(false);
        end.gameObject.SetActive(true);
        end.alpha = 1;
        background.gameObject.SetActive(true);
        background.DOKill();
        this.background.FadeIn(fadeInTime).SetDelay(delay);
    }

    public void HideEnd(float fadeOutTime = 0.25f, float endFadeOutTime = 0.25f, Action callback = null)
    {
        end.gameObject.SetActive(true);
        end.alpha = 0;
        background.gameObject.SetActive(true);
        background.DOKill();
        this.end.DOKill();
        this.end.FadeOut(endFadeOutTime, () =>
        {
            // The callback runs after the end layer has faded and before the background fades,
            // while the screen is still black.
            if (callback != null)
            {
                callback();
            }
            this.background.FadeOut(fadeOutTime, () =>
            {
                background.gameObject.SetActive(false);
                end.gameObject.SetActive(false);
            });
        });
    }

    public void ShowChapterTitle(string title, float duration, Action endcallback = null)
    {
        titleCanvasGroup.gameObject.SetActive(true);
        titleLabel.text = title;
        titleCanvasGroup.FadeIn(2);
        background.gameObject.SetActive(true);
        // The background snaps to opaque at once, while only the title fades in over two seconds.
        background.alpha = 1;
        // After duration seconds the callback runs, the background fades over one second and the
        // title over 0.25 seconds, and both objects are deactivated when the title fade completes.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(duration, () =>
        {
            if (endcallback != null)
            {
                endcallback();
            }
            background.FadeOut(1);
            titleCanvasGroup.FadeOut(0.25f, () =>
            {
                titleCanvasGroup.gameObject.SetActive(false);
                background.gameObject.SetActive(false);
            }).SetDelay(0);
        }));
    }
}
