/*
 * Shows and hides a UI page through its CanvasGroup, either at once or with a quarter-second
 * DOTween fade, and mirrors a title string into a child label. Show and Hide take the instant path
 * or hand off to the virtual Transition. Both run the optional callback when they finish.
 * Subclasses put their UI setup in RegisterUIListeners, which Awake calls once.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class CAPageBase : MonoBehaviour 
{
    Text m_TitleLabel;
    Text titleLabel
    {
        get
        {
            // Looked up once and cached. The page needs a child at TitleBG/TitleLabel with a Text,
            // because GetComponent is called on the Find result directly.
            if (m_TitleLabel == null)
            {
                m_TitleLabel = transform.Find("TitleBG/TitleLabel").GetComponent<Text>();
            }
            return m_TitleLabel;
        }
    }

    string m_Title;
    public string title
    {
        get
        {
            return m_Title;
        }
        set
        {
            m_Title = value;
            // The value is kept in m_Title even when the label is absent, so the getter still
            // returns it.
            if (titleLabel)
            {
                titleLabel.text = m_Title;
            }
        }
    }

    CanvasGroup m_CanvasGroup;
    protected CanvasGroup canvasGroup
    {
        get
        {
            if (m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }
            return m_CanvasGroup;
        }
    }

    public bool useActive = true;

    protected virtual void Awake()
    {
        RegisterUIListeners();
    }

    protected virtual void RegisterUIListeners()
    {

    }

    public void Show(bool isAnimating, TweenCallback endAction = null)
    {
        if (isAnimating)
        {
            Transition(true, endAction);
        }
        else
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
            canvasGroup.alpha = 1;
            if (endAction != null)
            {
                endAction();
            }
        }
    }

    public void Hide(bool isAnimating, TweenCallback endAction = null)
    {
        if (isAnimating)
        {
            Transition(false, endAction);
        }
        else
        {
            // When useActive is true the page is deactivated. When it is false the page stays
            // active but is invisible and takes no clicks, through alpha 0 and the two CanvasGroup
            // flags.
            if (useActive)
            {
                gameObject.SetActive(false);
            }
            else
            {
                canvasGroup.alpha = 0;
                gameObject.SetActive(true);
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }

            if (endAction != null)
            {
                endAction();
            }

            // This is an exact type match, so subclasses of GameRoomPage are not included, and
            // only the instant hide path reaches this call.
            if (GetType() == typeof(GameRoomPage))
            {
                (this as GameRoomPage).Disable();
            }
        }
    }

    protected virtual void Transition(bool isIn, TweenCallback endAction = null)
    {
        if (isIn)
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
            // Alpha is reset to 0 after activation, so the 0.25 s fade to 1 always starts from
            // fully transparent.
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, .25f).OnComplete(() =>
            {
                if (endAction != null)
                {
                    endAction();
                }
            }); ;
        }
        else
        {
            // The fade-out deactivates the GameObject after running the callback, whatever
            // useActive says.
            canvasGroup.alpha = 1;
            canvasGroup.DOFade(0, .25f).OnComplete(() =>
            {
                if (endAction != null)
                {
                    endAction();
                }
                gameObject.SetActive(false);
            });
        }
    }
}
