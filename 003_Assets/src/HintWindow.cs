/*
 * A hint popup reached through a static Instance. Awake finds the TitleLabel and ContentLabel
 * children and hides the popup. Show fills both texts and opens it, and Hide closes it, then runs
 * an optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HintWindow : MonoBehaviour {

	private static HintWindow mInstance;
	public static HintWindow Instance {
		get {
			return mInstance;
		}
	}

	private bool mIsLeft;

	public bool isLeft {
		get {
			return mIsLeft;
		}
		set {
			mIsLeft = value;
			// Pivot (0,0) anchors the window at its bottom-left corner, and (1,0) anchors it at
			// its bottom-right corner.
			GetComponent<Image>().rectTransform.pivot = mIsLeft ? Vector2.zero : Vector2.right;
		}
	}

	private Text titleLabel;
	private Text contentLabel;

	void OnDestroy() {
		mInstance = null;
	}

	void Awake() {
		mInstance = this;
		titleLabel = transform.Find("TitleLabel").GetComponent<Text>();
		contentLabel = transform.Find("ContentLabel").GetComponent<Text>();

		gameObject.SetActive(false);
	}

	public void Show(string title, string content) {
		titleLabel.text = title;
		contentLabel.text = content;
		gameObject.SetActive(true);
	}

	public void Hide(UnityAction closeAction = null) {
		gameObject.SetActive(false);
		if (closeAction != null) {
			closeAction();
		}
	}
}
