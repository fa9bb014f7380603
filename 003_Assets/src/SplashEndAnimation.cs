/*
 * Fades the last splash screen in while the next scene loads in the background. On any key it
 * fades out and then lets that scene activate.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashEndAnimation : MonoBehaviour
{
    private CanvasGroup m_CanvasGroup;
    private AsyncOperation m_AsyncOperation;

    public string nextSceneName = "HomeScene";

	void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }

    void Start()
    {
        m_CanvasGroup.alpha = 0f;
        m_AsyncOperation = SceneManager.LoadSceneAsync(nextSceneName);
        // Holding activation keeps the loaded scene from replacing the splash until the fade-out
        // finishes.
        m_AsyncOperation.allowSceneActivation = false;
    }

    void OnEnable()
    {
        m_CanvasGroup.DOFade(1, .5f);
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            OnComplete();
            Debug.Log("OnComplete 2");
        }
    }

    void OnComplete()
    {
        m_CanvasGroup.DOKill(false);

        m_CanvasGroup.DOFade(0.0f, 0.5f).OnComplete(()=> StartCoroutine(ActiveNextScene()));

        Debug.Log("OnComplete");
    }

    IEnumerator ActiveNextScene()
    {
        // Unity stops progress at 0.9 while activation is held, so 0.9 means loading is done;
        // otherwise the coroutine waits for that point.
        if (m_AsyncOperation.progress >= 0.9f)
        {
            //切换场景
            m_AsyncOperation.allowSceneActivation = true;
            yield break;
        }

        yield return new WaitUntil(() => m_AsyncOperation.progress >= 0.9f);

        m_AsyncOperation.allowSceneActivation = true;
    }

}
