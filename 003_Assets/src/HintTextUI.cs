/*
 * Shows a message on a banner, then fades the text and its background image to full transparency
 * and hides the banner. Start caches both starting colours, derives targets with the same RGB and
 * zero alpha, and hides the banner. ShowMessage restores those colours before each show.
 * ShowMessage and FadeOut both kill the previous tween pair first, so only one fade runs at a
 * time. Awake publishes the component through the static instance.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HintTextUI : MonoBehaviour
{
	public void ShowMessage(string msg, float time = 1f, float delay = 0.5f, Action callback = null)
	{
		base.gameObject.SetActive(true);
		this.bgImage.color = this.bgOriginColor;
		this.textComponent.color = this.originColor;
		this.textComponent.text = msg;
		// Kill(false) stops the older fade without completing it, so its OnComplete never hides
		// the new message or runs an old callback.
		this.lastTweener.Kill(false);
		this.lastBgTweener.Kill(false);
		// A zero or negative time leaves the message showing until FadeOut or the next call.
		if (time <= 0f)
		{
			return;
		}
		this.lastTweener = DOTween.To(() => this.textComponent.color, delegate(Color x)
		{
			this.textComponent.color = x;
		}, this.targetColor, time).SetDelay(delay).SetEase(Ease.InOutBack);
		// Both tweens share the same duration and delay, so they end together; only this one hides
		// the banner and runs the callback.
		this.lastBgTweener = DOTween.To(() => this.bgImage.color, delegate(Color x)
		{
			this.bgImage.color = x;
		}, this.bgTargetColor, time).SetDelay(delay).SetEase(Ease.InOutBack).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
			if (callback != null)
			{
				callback();
			}
		});
	}

	public void FadeOut(float time = 0.5f, float delay = 0.5f)
	{
		this.lastTweener.Kill(false);
		this.lastBgTweener.Kill(false);
		// The fade starts from the current colours, so calling FadeOut midway continues from the
		// partial alpha.
		this.lastTweener = DOTween.To(() => this.textComponent.color, delegate(Color x)
		{
			this.textComponent.color = x;
		}, this.targetColor, time).SetDelay(delay).SetEase(Ease.InOutBack);
		this.lastBgTweener = DOTween.To(() => this.bgImage.color, delegate(Color x)
		{
			this.bgImage.color = x;
		}, this.bgTargetColor, time).SetDelay(delay).SetEase(Ease.InOutBack).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
		});
	}

	private void Awake()
	{
		HintTextUI.instance = this;
		this.textComponent.gameObject.SetActive(true);
	}

	private void Start()
	{
		this.bgImage = base.GetComponent<Image>();
		this.originColor = this.textComponent.color;
		this.targetColor = new Color(this.originColor.r, this.originColor.g, this.originColor.b, 0f);
		this.bgOriginColor = this.bgImage.color;
		this.bgTargetColor = new Color(this.bgOriginColor.r, this.bgOriginColor.g, this.bgOriginColor.b, 0f);
		base.gameObject.SetActive(false);
	}

	public static HintTextUI instance;

	public Text textComponent;

	private Color originColor;

	private Color targetColor;

	private Color bgOriginColor;

	private Color bgTargetColor;

	private Image bgImage;

	private Tweener lastBgTweener;

	private Tweener lastTweener;
}
