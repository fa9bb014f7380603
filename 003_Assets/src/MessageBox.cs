/*
 * Builds a modal pop-up from the hint or confirm prefab, fills in its title and content, and grows
 * its window to fit the text. It then plays a scale-and-fade entrance. Each button calls Hide,
 * which scales the window out and fades the mask. The chosen action runs when the scale-out
 * finishes, and the object is destroyed when the fade-out finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour {
    public FullScreenMask fullScreenMask;
    public Text titleLabel;                 // 标题
    public Text contentLabel;               // 内容

    public Button okButton;                 // 确认键
    public Button cancelButton;             // 取消键

    /// <summary>
    /// Holds the child named "Window" once the window property has looked it up.
    /// </summary>
    private Transform mWindow;
    private bool mHiding;
    // 显示出来 type：类型；title：标题；content内容；okAction 点击确定后会执行的事件
    public static void Show(MBType type, string title, string content, UnityAction okAction, UnityAction cancelAction)
    {
        MessageBox mb = CreateMessageBox(type);


        // The instance comes back inactive, so it is switched on here before the tweens start.
        mb.gameObject.SetActive(true);
        mb.fullScreenMask.FadeIn(null, 0.25f);
        mb.BounceIn(null, 0.25f);

        mb.titleLabel.text = title;
        mb.contentLabel.text = content;

        RectTransform ft = mb.window.GetComponent<RectTransform>();
        // Keeps the prefab height, minus room for one line of fontSize, and adds the text's real
        // preferred height; with fontSize 24 and preferredHeight 72 the window grows by 48.
        ft.sizeDelta = new Vector2(ft.sizeDelta.x, ft.sizeDelta.y - mb.contentLabel.fontSize + mb.contentLabel.preferredHeight);
        //  为确定按钮添加监听
        mb.okButton.onClick.AddListener(delegate
        {
            // Each call makes a new instance, so these listeners only ever hide and destroy this
            // box.
            mb.Hide(okAction);
        });

        // 如果是Hint，那么没有取消按钮
        if (mb.cancelButton)
        {
            mb.cancelButton.onClick.AddListener(delegate
            {
                mb.Hide(cancelAction);
            });
        }
    }
	public static  void ShowHint(string title , string content , UnityAction okAction = null)
    {
        Show(MBType.Hint, title, content, okAction, null);
    }

    public static void ShowConfirm(string title, string content, UnityAction okAction = null, UnityAction cancelAction = null)
    {
        Show(MBType.Confirm, title, content, okAction, cancelAction);
    }

    private static MessageBox CreateMessageBox(MBType type)
    {
        GameObject prefab = null;

        switch (type)
        {
            // Hint
            case MBType.Hint:
                prefab = PrefabRepertory.instance.hintMessageBox;
                break;
            // Confirm
            case MBType.Confirm:
                prefab = PrefabRepertory.instance.confirmMessageBox;
                break;
            default:
                break;
        }

        // worldPositionStays false keeps the prefab's local layout under the UI root.
        GameObject go = Instantiate(prefab, PrefabRepertory.instance.globalUIRoot, false);

        MessageBox mb = go.GetComponent<MessageBox>();

        go.SetActive(false);

        return mb;
    }

    // 让窗体消失动画,并销毁提示框
    protected void Hide(UnityAction hideAction = null)
    {
        if (mHiding)
        {
            return;
        }
        mHiding = true;
        // The action runs only once the window has shrunk to zero, not at the moment of the click.
        BouceOut(delegate {
            if(hideAction != null)
            {
                hideAction();
            }
        }, 0.25f);
        // The object is destroyed only when the mask has finished fading out.
        fullScreenMask.FadeOut(delegate
        {
            Destroy(gameObject);
        }, 0.25f);
    }

    protected Transform window
    {
        get
        {
            if(mWindow == null)
            {
                // A plain name only searches direct children.
                mWindow = transform.Find("Window");
            }
            return mWindow;
        }
    }

    // 弹出动画
    protected void BounceIn(TweenCallback action = null , float duration = 0.25f)
    {
        window.localScale = Vector3.zero;
        // SetUpdate(true) runs on unscaled time, so the pop-up still animates while timeScale is
        // 0; OutBack overshoots full size before settling.
        window.DOScale(1, duration).OnComplete(action).SetEase(Ease.OutBack).SetUpdate(true);
    }

    // 收回动画
    protected void BouceOut(TweenCallback action = null ,float duration =0.25f)
    {
        window.localScale = Vector3.one;
        // InBack first swells slightly, then shrinks to zero on unscaled time.
        window.DOScale(0, duration).OnComplete(action).SetEase(Ease.InBack).SetUpdate(true);
    }
}

public enum MBType
{
    Hint,
    Confirm
}
