/*
 * Shows one splash screen: it fades in, stays for duration seconds, fades out, then activates
 * nextSplash and hides itself. Any key skips straight to the fade-out.
 */
using DG.Tweening;
using UnityEngine;

public class SplashStartAnimation : MonoBehaviour
{
    public const float FADE_DURATION = 0.5f;
    private CanvasGroup m_CanvasGroup;

    public GameObject nextSplash;
    public float duration=3;

    void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
        m_CanvasGroup.alpha = 0;
    }

    void Start ()
    {
        // nextSplash is hidden here so it stays off until this screen's fade-out completes.
        nextSplash.SetActive(false);
        m_CanvasGroup.DOFade(1, FADE_DURATION).OnComplete(OnComplete);
	}

    void OnComplete()
    {
        m_CanvasGroup.DOKill(false);
        m_CanvasGroup.DOFade(0.0f, FADE_DURATION).SetDelay(duration).OnComplete( () =>
        {
            nextSplash.SetActive(true);
            gameObject.SetActive(false);
        });
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            m_CanvasGroup.DOKill(false);
            m_CanvasGroup.DOFade(0.0f, FADE_DURATION).OnComplete(()=> {
                nextSplash.SetActive(true);
                gameObject.SetActive(false);
            });
        }
    }
}
