/*
 * Scene component marking a rectangular area that fires its action group when the player enters
 * it. Run caches the group's ReTriggerAction and SecondPlayAction and subscribes to game-start and
 * retry events; Stop unsubscribes and resets the group. triggerFlag makes the area fire once until
 * it is cleared, and the event handlers clear it only when a ReTriggerAction is present. In edit
 * mode, width and height are the object's local scale, set by lazily built sliders and saved to
 * JSON.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EventTrigger : ComponentBase
{
    private ActionGroup m_TargetActionGroup;
    private ReTriggerAction m_TempReTriggerAction;
    private SecondPlayAction m_Temp2ndPlayAction;

    #region 编辑模式成员属性

    /// <summary>
    /// Both setters rebuild localScale from two components, so z ends up 0.
    /// </summary>
    public float width
    {
        get { return transform.localScale.x; }
        set
        {
            transform.localScale = new Vector2(value, transform.localScale.y);
        }
    }
    public float height
    {
        get { return transform.localScale.y; }
        set
        {
            transform.localScale = new Vector3(transform.localScale.x, value);
        }
    }

    private CustomSlider m_WidthSlider;
    private CustomSlider m_HeightSlider;

    #endregion
    protected override void Awake()
    {
        base.Awake();
        m_TargetActionGroup = GetComponent<ActionGroup>();
    }

    bool triggerFlag;
    public override void Run()
    {
        base.Run();
        triggerFlag = false;
        // Outside map editing the area's sprite is hidden; Stop shows it again.
        if (GameConfig.gameMode != GameMode.MapEditing)
            spriteRenderer.enabled = false;
        Messenger.AddListener(StoryEvent.Event_GameStart.ToString(), OnEventGameStart);
        Messenger.AddListener(StoryEvent.Event_Retry.ToString(), OnRetry);
        // Either cached action may be null when the group has no such action, and later checks use
        // that as a switch.
        m_TempReTriggerAction = m_TargetActionGroup.GetAction<ReTriggerAction>();
        m_Temp2ndPlayAction = m_TargetActionGroup.GetAction<SecondPlayAction>();
        m_TargetActionGroup.talkPlayed = false;
    }
    public override void Stop()
    {
        base.Stop();
        triggerFlag = false;
        spriteRenderer.enabled = true;
        GetComponent<ActionGroup>().ReSetActionGroup();
        Messenger.RemoveListener(StoryEvent.Event_GameStart.ToString(), OnEventGameStart);
        Messenger.RemoveListener(StoryEvent.Event_Retry.ToString(), OnRetry);
    }

    private void OnEventGameStart()
    {
        // Only a group with a ReTriggerAction is re-armed at game start, which clears the flag and
        // resets its actions.
        if(m_TempReTriggerAction != null)
        {
            ReSetTriggerFlag();
            if (m_TargetActionGroup != null)
            {
                m_TargetActionGroup.ReSetActionGroup();
            }
        }
    }

    private void OnRetry()
    {
        // Retry re-arms the area the same way; groups without a ReTriggerAction stay fired.
        if (m_TempReTriggerAction != null)
        {
            ReSetTriggerFlag();
            if (m_TargetActionGroup != null)
            {
                m_TargetActionGroup.ReSetActionGroup();
            }
        }
    }

    #region Edit Mode

    private CustomSlider widthSlider
    {
        get
        {
            // Built on first access, so isSelected is what first creates it; later accesses reuse
            // it.
            if (m_WidthSlider == null)
            {
                m_WidthSlider = CommonTools.CreateSlider("长", Vector3.zero, 0.32f, 10, width, customUiController.transform);
                
                m_WidthSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_WidthSlider.onValueChanged.AddListener((value) =>
                {
                    width = TelvaTix.GetSliderValueOnShow(value);
                });
            }
            return m_WidthSlider;
        }
    }

    private CustomSlider heightSlider
    {
        get
        {
            if (m_HeightSlider == null)
            {
                m_HeightSlider = CommonTools.CreateSlider("宽", Vector3.zero, 0.32f, 10, height, customUiController.transform);
                m_HeightSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_HeightSlider.onValueChanged.AddListener((value) =>
                {
                    height = TelvaTix.GetSliderValueOnShow(value);
                });
            }
            return m_HeightSlider;
        }
    }
    
    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // LitJson holds numbers as double, so each value is read as double and then narrowed to
        // float.
        width = (float)(double)jsonData["width"];
        height = (float)(double)jsonData["height"];
    }

    public override JsonData WriteToJsonData()
    {
        JsonData Data = base.WriteToJsonData();
        Data["width"] = width;
        Data["height"] = height;
        return Data;
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            heightSlider.gameObject.SetActive(value);
            widthSlider.gameObject.SetActive(value);
        }
    }
#endregion

    public void ReSetTriggerFlag()
    {
        triggerFlag = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Guards, in order: already fired, not tagged Player, no PlayerAction, the second-play
        // rule, then the master type.
        if (triggerFlag)
            return;
        if (other.tag != "Player")
        {
            return;
        }   
        var pa = other.GetComponent<PlayerAction>();
        if (!pa)
            return;

        if (m_Temp2ndPlayAction != null)
        {
            // With a SecondPlayAction, story mode ignores the area until the current save is
            // clear.
            if (GameConfig.gameMode == GameMode.StoryMode && !SaveManager.instance.currentSave.IsClear())
            {
                return;
            }
        }
        if (pa.masterType != MasterType.Player)
            return;

        if (SelfActionGroup.ActionEvent == StoryEvent.Event_ReachArea)
        {
            // Setting the flag here means later entries are ignored until it is cleared.
            triggerFlag = true;
            Messenger.Broadcast<ComponentBase>(StoryEvent.Event_ReachArea.ToString(), this);
            return;
        }
    }

    public void OnTriggerByOtherTrigger()
    {
        // The flag is set only when the story controller accepts the trigger.
        bool result = StoryEventController.instance.OnTriggerByOther(this);
        if (result)
        {
            triggerFlag = true;
        }
    }
}
