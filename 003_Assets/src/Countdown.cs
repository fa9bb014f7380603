/*
 * Keeps a single countdown label whose text is refreshed every time the timer value is written.
 * The label hides itself on start, on game start and on retry, and Show resets it to zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour
{
    public static Countdown instance { get; private set; }
    /// <summary>
    /// Only whole seconds are shown, because the value is cast to int before it is formatted.
    /// </summary>
    public float timer { get { return m_Timer; } set { m_Timer = value; m_TimerLabel.text = TelvaTix.GetTimeBySecond((int)m_Timer); } }
    public bool isShow { get; private set; }

    [SerializeField] Text m_TimerLabel;

    float m_Timer;

    void Awake()
    {
        instance = this;
        // Both events only hide the panel, so a shown countdown disappears whenever a game starts
        // or is retried.
        Messenger.AddListener(StoryEvent.Event_GameStart.ToString(), OnEventGameStart);
        Messenger.AddListener(StoryEvent.Event_Retry.ToString(), OnRetry);
    }
    void OnEventGameStart()
    {
        Hide();
    }
    void OnRetry()
    {
        Hide();
    }
    // Use this for initialization
    void Start()
    {
        Hide();
    }
    public void Show()
    {
        isShow = true;
        gameObject.SetActive(true);
        timer = 0;
    }
    public void Hide()
    {
        isShow = false;
        gameObject.SetActive(false);
    }
}
