/*
 * HUD controls: a skill button whose icon and visibility follow SkillManager's skill-change event,
 * and an interact button shown or hidden by SetInteractive. On each skill change and each press,
 * it sets callbacks on the current player's skill. When the skill starts, the button is disabled
 * and plays "Idle"; when the cooldown ends, it is re-enabled and plays "Light". A press calls
 * SetOtherTrigger on that skill.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPanel : MonoBehaviour
{
    public Button skillButton;
    public LastButton interactiveButton;

    public static ControlPanel instance
    {
        get;
        private set;
    }

    private Animator m_SkillButtonAnimator;

    public Sprite[] skillSprites;

    // Start is called before the first frame update
    void Awake()
    {
        instance = this;
        // The skill button stays hidden until a skill-change event names a known skill.
        skillButton.gameObject.SetActive(false);
        skillButton.onClick.AddListener(OnSkillButtonClick);
        SetInteractive(false);
        m_SkillButtonAnimator = skillButton.GetComponent<Animator>();
        // Unsubscribed in OnDestroy.
        SkillManager.OnPlayerSkillChanged += SkillManager_OnPlayerSkillChanged;
    }

    private void SkillManager_OnPlayerSkillChanged(SkillEnum obj)
    {
        switch (obj)
        {
            // The three Accel tiers share sprite 0, the three Shield tiers share sprite 1 and
            // Small uses sprite 2, so skillSprites needs at least three entries; any other value
            // hides the button.
            case SkillEnum.Accel_I:
            case SkillEnum.Accel_II:
            case SkillEnum.Accel_III:
                skillButton.gameObject.SetActive(true);
                (skillButton.targetGraphic as Image).sprite = skillSprites[0];
                break;
            case SkillEnum.Shield_I:
            case SkillEnum.Shield_II:
            case SkillEnum.Shield_III:
                skillButton.gameObject.SetActive(true);
                (skillButton.targetGraphic as Image).sprite = skillSprites[1];
                break;
            case SkillEnum.Small:
                skillButton.gameObject.SetActive(true);
                (skillButton.targetGraphic as Image).sprite = skillSprites[2];
                break;
            default:
                skillButton.gameObject.SetActive(false);
                break;
        }

        // Callbacks are attached to whatever skill the current player has, and skipped when there
        // is no player or skill.
        if (PlayerAction.self != null && PlayerAction.self.skill != null)
        {
            PlayerAction.self.skill.onStartCallback = () =>
            {
                skillButton.interactable = false;
                m_SkillButtonAnimator.Play("Idle");
            };
            PlayerAction.self.skill.onCoolDownCallback = () =>
            {
                skillButton.interactable = true;
                m_SkillButtonAnimator.Play("Light");
            };
        }
    }

    void OnSkillButtonClick()
    {
        // The same callbacks are set again right before SetOtherTrigger; this requires a player
        // with a skill.
        PlayerAction.self.skill.onStartCallback = () =>
        {
            skillButton.interactable = false;
            m_SkillButtonAnimator.Play("Idle");
        };
        PlayerAction.self.skill.onCoolDownCallback = () =>
        {
            skillButton.interactable = true;
            m_SkillButtonAnimator.Play("Light");
        };
        PlayerAction.self.skill.SetOtherTrigger();
    }

    public void SetInteractive(bool isInteractive)
    {
        // Shows or hides the interact button; hiding is the state set in Awake.
        interactiveButton.gameObject.SetActive(isInteractive);
    }

    private void OnDestroy()
    {
        SkillManager.OnPlayerSkillChanged -= SkillManager_OnPlayerSkillChanged;
    }
}
