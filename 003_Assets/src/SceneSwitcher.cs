/*
 * Switches scenes behind a full-screen mask with a counting percentage label. SwitchToSceneName
 * tidies shared UI, then starts a coroutine that loads the scene with activation held back. The
 * coroutine animates the label to 100%, waits, and fades the mask out, and it activates the new
 * scene only when that fade has finished. Three per-load callbacks fire at set points and are
 * cleared after use, while the static GlobalEvent fires after every load. UnloadAddtiveScene
 * removes an additively loaded scene without any mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneSwitcher : MonoBehaviour
{
    /// <summary>
    /// Each of these three callbacks fires at most once and is set back to null after it runs, so
    /// it must be assigned again before every switch.
    /// </summary>
    public Action beforeLoadingCallback;
    public Action loadingCompletedCallback;
    public Action newSceneActiveCallback;
    /// <summary>
    /// Unlike the instance callbacks, subscribers to this static event stay subscribed and are
    /// called on every completed switch.
    /// </summary>
    public static event Action GlobalEvent;

    public static SceneSwitcher instance { get; private set; }
    public FullScreenMask background;
    public GameObject loadingIcon;
    public Text loadingLabel;

    void Awake()
    {
        // The first SceneSwitcher to wake becomes the instance, and later ones do not replace it.
        if (instance == null)
        {
            instance = this;
        }

        loadingIcon.SetActive(false);
        loadingLabel.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
    }

    public void SwitchToSceneName(string sceneName, LoadSceneMode mode = LoadSceneMode.Single, float activeDelay = 0f)
    {
        // Background music fades out over half a second while the mask is fading in.
        AudioManager.instance.StopBGM(true, 0.5f);
        if (Countdown.instance != null)
        {
            Countdown.instance.Hide();
        }
        if (CursorController.instance != null)
        {
            CursorController.instance.cursorLockMode = CursorLockMode.None;
        }
        if (TipDisplay.instance.isShow)
        {
            TipDisplay.instance.Hide();
        }
        if (GameOverPanel.instance != null)
        {
            GameOverPanel.instance.Hide();
        }
        StartCoroutine(LoadSceneAsync(sceneName, mode, activeDelay));
    }

    /// <summary>
    /// The pre-action runs before unloading starts, the unload itself is not awaited, and the tip
    /// is hidden at once.
    /// </summary>
    public void UnloadAddtiveScene(string sceneName, Action preAction = null)
    {
        if (CursorController.instance != null)
        {
            CursorController.instance.cursorLockMode = CursorLockMode.None;
        }

        if (preAction != null)
        {
            preAction();
        }

        SceneManager.UnloadSceneAsync(sceneName);

        TipDisplay.instance.HideDirectly();
    }

    IEnumerator LoadSceneAsync(string sceneName, LoadSceneMode mode, float activeDelay)
    {
        int currentProgress = 0;
        int targetProgress = 0;
        background.FadeIn(null, 0.25f);
        loadingIcon.SetActive(true);
        loadingLabel.gameObject.SetActive(true);

        var async = SceneManager.LoadSceneAsync(sceneName, mode);
        // With activation held back, Unity's reported progress stops at 0.9 until activation is
        // allowed, so the loop below ends at 90%.
        async.allowSceneActivation = false;

        if (beforeLoadingCallback != null)
        {
            beforeLoadingCallback();
            beforeLoadingCallback = null;
        }

        while (async.progress < 0.9f)
        {
            targetProgress = (int)(async.progress * 100);
            // The label climbs at most one percent per frame toward the real progress, so it lags
            // behind rather than jumping.
            while (currentProgress < targetProgress)
            {
                ++currentProgress;
                loadingLabel.text = currentProgress + "%";
                yield return null;
            }
            yield return null;
        }

        targetProgress = 100;

        // After loading reaches 0.9, the label runs to 100 in steps of 5 per frame, capped; for
        // example 89 goes to 94, then 99, then 100.
        while (currentProgress < targetProgress)
        {
            currentProgress += 5;
            if (currentProgress >= 100)
            {
                currentProgress = 100;
            }
            loadingLabel.text = currentProgress + "%";
            yield return null;
        }

        print("场景切换成功，清理未使用的资源");
        Resources.UnloadUnusedAssets();

        // The 0.25 s taken off here is the length of the fade-out below. For example, an
        // activeDelay of 1 waits 0.75 s and then fades for 0.25 s, while delays under 0.25 are
        // kept as they are.
        if (activeDelay >= 0.25f)
        {
            activeDelay -= 0.25f;
        }

        if (loadingCompletedCallback != null)
        {
            loadingCompletedCallback();
            loadingCompletedCallback = null;
        }

        yield return new WaitForSeconds(activeDelay);

        loadingIcon.SetActive(false);
        loadingLabel.gameObject.SetActive(false);

        background.FadeOut(() =>
        {
            // The new scene becomes active only once the mask has fully faded out, and only then
            // are the activation callback and GlobalEvent called.
            async.allowSceneActivation = true;

            if (newSceneActiveCallback != null)
            {
                newSceneActiveCallback();
                newSceneActiveCallback = null;
            }

            if (GlobalEvent != null)
            {
                GlobalEvent();
            }
        }, 0.25f);
    }

    /// <summary>
    /// Loads synchronously, with no mask, label or callbacks.
    /// </summary>
    public static void SwitchDirect(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
