/*
 * Shows or hides a tooltip background, optionally bound to pointer enter and exit on AttachSource.
 * When shown, it sizes the background to the text plus 30 units on each axis.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class Tip : MonoBehaviour
{
	public RectTransform BackGround;
	public Text TipText;
	public GameObject AttachSource;

	void Start()
	{
		Hide();

		if (!AttachSource)
		{
			return;
		}
		InputEventListener.Get(AttachSource).onEnter += delegate (GameObject go)
		{
			Show();
		};

		InputEventListener.Get(AttachSource).onExit += delegate (GameObject go)
		{
			Hide();
		};
	}

	public void Show()
	{
		StartCoroutine(Resize());
	}
	IEnumerator Resize()
	{
		BackGround.gameObject.SetActive(true);
		// Two end-of-frame waits give layout time to update the text size before it is read.
		yield return new WaitForEndOfFrame();				
		yield return new WaitForEndOfFrame();
		BackGround.sizeDelta = TipText.rectTransform.sizeDelta + new Vector2(30, 30);
	}
	public void Hide()
	{
		BackGround.gameObject.SetActive(false);
	}
}
