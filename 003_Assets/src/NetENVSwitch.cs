/*
 * Drives a two-position lobby toggle: Awake stores the singleton and finds the Toggle and its
 * "SliderImage" child, and Start positions the slider before wiring events. Each change tweens the
 * slider left or right and asks the lobby page switcher for page 0 or 1, keeping the toggle
 * non-interactable until the switch callback fires. The switcher's OnSwitch event then hides the
 * toggle on any other page.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Toggle))]
public class NetENVSwitch : MonoBehaviour
{
    public static NetENVSwitch instance;

    private Toggle m_Toggle;
    private RectTransform m_SliderImage;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        m_SliderImage = transform.Find("SliderImage").GetComponent<RectTransform>();
        m_Toggle = GetComponent<Toggle>();
    }

    void Start()
    {
        // A quarter of the toggle's width, so a 200-wide toggle puts the slider at x = 50 when on
        // and -50 when off.
        float moveDistance = GetComponent<RectTransform>().sizeDelta.x / 4;
        m_Toggle.onValueChanged.AddListener((flag) =>
        {
            if (flag)
            {
                m_Toggle.interactable = false;
                m_SliderImage.DOLocalMoveX(moveDistance, 0.25f);
                CAGameLobbyManager.instance.pageSwitcher.SwitchToIndex(1, () =>
                {
                    m_Toggle.interactable = true;
                });
            }
            else
            {
                m_Toggle.interactable = false;
                m_SliderImage.DOLocalMoveX(-moveDistance, 0.25f);
                CAGameLobbyManager.instance.pageSwitcher.SwitchToIndex(0, () =>
                {
                    m_Toggle.interactable = true;
                });
            }
        });

        // Snapped without a tween so the starting position matches the toggle's initial state
        // before any change.
        m_SliderImage.localPosition = m_Toggle.isOn ? new Vector3(moveDistance, 0) : new Vector3(-moveDistance, 0);
        CAGameLobbyManager.instance.pageSwitcher.OnSwitch += pageSwitcher_OnSwitch;
    }

    void pageSwitcher_OnSwitch(int index)
    {
        gameObject.SetActive(index == 0 || index == 1);
    }
}
