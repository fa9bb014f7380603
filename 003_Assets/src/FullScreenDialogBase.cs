/*
 * Runs a modal dialog made of a background CanvasGroup and a window CanvasGroup, fading both in
 * and out with DOTween and optionally sliding the window sideways. Start must run before Show or
 * Hide, because it sets the timings, hides both objects and finds or adds the window's
 * CanvasGroup. isShow turns true as soon as Show is called, but it turns false only when the hide
 * finishes. While the dialog is shown, Update sends Escape to Cancel and Tab to focus cycling, and
 * Confirm and Cancel both just hide.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using DG.Tweening;
using DG.Tweening.Core;

public class FullScreenDialogBase : MonoBehaviour{
	private const float DEFAULT_TWEEN_DURATION = 0.25f;
	/// <summary>
	/// Horizontal start point of the slide: Show jumps the window to x = offset and tweens it to 0,
	/// and Hide tweens it back to offset.
	/// </summary>
	private const float DEFAULT_OFFSET = -20f;
	public CanvasGroup background;
	public List<InputField> inputList = new List<InputField>();
	public Transform window;
	public bool useAnimation = true;
	public bool useOffsetAnimation = true;
	[SerializeField] protected bool m_ESCEnable = true;

	private CanvasGroup m_WindowCG;
	private RectTransform m_WindowRect;
	/// <summary>
	/// These are not serialized, and Start overwrites fadeTime, animateTime and offset, so values
	/// set before Start are lost.
	/// </summary>
	public float fadeTime {
		get ;
		set ;
	}
	public float animateTime {
		get ;
		set ;
	}
	public float offset {
		get ;
		set ;
	}

	protected bool m_IsShow = false;
	public bool isShow {
		get { return m_IsShow; }
		set { this.m_IsShow = value; }
	}

	[System.Obsolete()]
	public bool isAnimating {
		get ;
		set ;
	}

	private Image m_BGImage;
	protected virtual void Start(){
		this.animateTime = this.fadeTime = DEFAULT_TWEEN_DURATION;
		this.offset = DEFAULT_OFFSET;
		
		this.background.gameObject.SetActive(false);
		this.m_WindowCG = this.window.GetComponent<CanvasGroup>();
		if(this.m_WindowCG == null){
			this.m_WindowCG = this.window.gameObject.AddComponent<CanvasGroup>();
		}

		this.m_WindowRect = this.window.GetComponent<RectTransform>();

		this.m_WindowCG.gameObject.SetActive(false);
		// The window ignores clicks until a show fade has completed.
		this.m_WindowCG.blocksRaycasts = false;

		this.m_BGImage = this.background.GetComponent<Image>();
	}



	#region API
	public virtual void Show(){
		this.Show(0);
	}
	
	/// <summary>
	/// SetUpdate(true) runs the tweens on unscaled time, so they still play while Time.timeScale is
	/// 0. DOKill on each CanvasGroup drops a running hide tween, so its OnComplete cannot
	/// deactivate the objects after this reopen.
	/// </summary>
	public virtual void Show(float delay){
		this.m_BGImage.enabled = true;
		this.background.gameObject.SetActive(true);
		this.background.alpha = 0;
		this.m_WindowCG.alpha = 0;

		this.background.DOKill();
		this.background.DOFade(1f, fadeTime).SetDelay(delay).SetUpdate(true);
		this.m_WindowCG.gameObject.SetActive(true);
		this.isShow = true;
		
		if(this.useAnimation){
			this.m_WindowCG.DOKill();
			if(this.useOffsetAnimation){
				// The y position is forced to 0; with the default offset the window slides from x
				// = -20 to 0.
				this.m_WindowRect.anchoredPosition = new Vector2(this.offset, 0);
				this.m_WindowRect.DOAnchorPosX(0, this.animateTime).SetDelay(delay).SetUpdate(true);
			}
			this.m_WindowCG.DOFade(1f, this.animateTime).SetDelay(delay).OnComplete(() => {
				this.m_WindowCG.blocksRaycasts = true;
			}).SetUpdate(true);
		}else{
			this.m_WindowCG.alpha = 1f;
			this.m_WindowCG.blocksRaycasts = true;
		}
	}
	
	/// <summary>
	/// Only this overload checks isShow; Hide(action) runs even when the dialog is already hidden.
	/// </summary>
	public virtual void Hide(){
		if(this.isShow)
			this.Hide(null);
	}
	public virtual void Hide(System.Action action){
		this.background.alpha = 1;
		// Clicks are blocked at once, before any fade begins.
		this.m_WindowCG.blocksRaycasts = false;

		this.background.DOFade(0f, fadeTime).OnComplete(() => {
			this.background.gameObject.SetActive(false);
		}).SetUpdate(true);

		if(this.useAnimation){
			this.m_WindowCG.DOKill();
			if(this.useOffsetAnimation){
				this.m_WindowRect.DOAnchorPosX(this.offset, this.animateTime);
			}
			// isShow turns false and action runs only after the window fade ends.
			this.m_WindowCG.DOFade(0f, this.animateTime).OnComplete(() => {
				this.m_WindowCG.gameObject.SetActive(false);
				this.isShow = false;
				if(null != action)
					action();
			}).SetUpdate(true);
		}else{
			this.m_WindowCG.gameObject.SetActive(false);
			this.m_WindowCG.alpha = 0;
			this.isShow = false;
			if(null != action)
				action();
		}
	}
	
	protected virtual void Update(){
		if(Input.GetKeyDown(KeyCode.Escape) && this.m_ESCEnable && this.isShow){
			this.Cancel();
		}

		if(this.isShow && Input.GetKeyDown(KeyCode.Tab)){
			this.ChangeActiveInput();
		}
	}

	/// <summary>
	/// Moves focus to the input after the focused one and wraps around. With 3 inputs and index 2
	/// focused, 3 % 3 gives 0. With none focused, -1 % 3 stays -1 in C#, so the check below picks
	/// index 0.
	/// </summary>
	protected virtual void ChangeActiveInput(){
		if(this.inputList.Count <= 0)
			return;

		int selectedIndex = -1;
		for(int i = 0; i < this.inputList.Count; i++){
			if(this.inputList[i].isFocused){
				selectedIndex = i + 1;
				break;
			}
		}
		selectedIndex %= this.inputList.Count;
		if(selectedIndex < 0)
			selectedIndex = 0;

		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.inputList[selectedIndex].gameObject);
	}

	public virtual void Confirm(){
		this.Hide();
	}

	public virtual void Cancel(){
		this.Hide();
	}
	#endregion
}
