/*
 * A full-screen CanvasGroup overlay that passes clicks to OnClick and fades in or out, by default
 * over a quarter second.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.EventSystems;


public class FullScreenMask : MonoBehaviour, IPointerClickHandler {

	public event Action OnClick;


	private CanvasGroup m_CanvasGroup;


	public void OnPointerClick(PointerEventData eventData) {
		if (OnClick != null) {
			OnClick();
		}
	}


	void Awake() {
		m_CanvasGroup = GetComponent<CanvasGroup>();
	}

	public void FadeIn(TweenCallback onComplete = null, float duration = 0.25f) {
		m_CanvasGroup.DOKill(true);
		gameObject.SetActive(true);

		m_CanvasGroup.alpha = 0;
		// SetUpdate(true) makes the tween ignore Time.timeScale, so fades still run while the game
		// is paused.
		m_CanvasGroup.DOFade(1, duration).SetUpdate(true).OnComplete(onComplete);
	}

	public void FadeOut(TweenCallback onComplete = null, float duration = 0.25f) {
		m_CanvasGroup.alpha = 1;
		m_CanvasGroup.DOFade(0, duration).SetUpdate(true).OnComplete(() => {
			if (onComplete != null) {
				onComplete();
			}
			// The mask is turned off only after the fade and the callback finish.
			gameObject.SetActive(false);
		});
	}

}
