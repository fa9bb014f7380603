/*
 * Dispatches story events to the ActionGroups of placed map components. RegistComponentsEvent
 * builds a list per StoryEvent value and must run before events arrive; until then each lookup
 * fails and nothing plays. Each Messenger handler loads its list into the shared eventList field,
 * plays the matching groups through ActionGroupController, and then clears the field.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryEventController : MonoBehaviour {

    /// <summary>
    /// Scratch list holding the groups for the event being handled; it is null between events.
    /// </summary>
    private List<ActionGroup> eventList;

    /// <summary>
    /// 属于对应Event的所有ActionGroup列表
    /// </summary>
    public Dictionary<int, List<ActionGroup>> Event_ComponentDict = new Dictionary<int, List<ActionGroup>>();

    public static StoryEventController instance { get; private set; }

    void Awake()
    {
        instance = this;
        RegistMessenger();
    }

    private void RegistMessenger()
    {
        instance = this;
        Messenger.AddListener(StoryEvent.Event_GameStart.ToString(), OnEventGameStart);
        Messenger.AddListener(StoryEvent.Event_Retry.ToString(), OnRetry);
        Messenger.AddListener<ComponentBase>(StoryEvent.Event_ReachArea.ToString(), OnEventReachArea);
        Messenger.AddListener<int>(StoryEvent.Event_OnBCUDestroyed.ToString(), OnBCUDestroyed);
    }

    /// <summary>
    /// 碰撞触发
    /// </summary>
    /// <param name="trigger"></param>
    public bool OnTriggerByOther(ComponentBase trigger)
    {
        var actionGroup = trigger.GetComponent<ActionGroup>();
        if (actionGroup != null//碰撞体本身是个ActionGroup
          && actionGroup.ActionEvent == StoryEvent.Event_Null//碰撞体本身不具有创发事件
          && actionGroup.ActionList.Count > 0)//碰撞体的动作组拥有触发动作
        {
            ActionGroupController.instance.OnTriggerPlayOneAction(actionGroup);

            return true;
        }
        return false;
    }
    
    /// <summary>
    /// 游戏开始-触发
    /// </summary>
    void OnEventGameStart()
    {
        Event_ComponentDict.TryGetValue((int)StoryEvent.Event_GameStart, out eventList);
        InvokeEventActions();
    }

    /// <summary>
    /// 到达某区域-触发
    /// </summary>
    /// <param name="triggerArea">目标区域</param>
    void OnEventReachArea(ComponentBase triggerArea)
    {
        Event_ComponentDict.TryGetValue((int)StoryEvent.Event_ReachArea, out eventList);
        InvokeEventActions(triggerArea);
    }

    /// <summary>
    /// 基站销毁-触发
    /// </summary>
    /// <param name="index"></param>
    void OnBCUDestroyed(int index)
    {
        Event_ComponentDict.TryGetValue((int)StoryEvent.Event_OnBCUDestroyed, out eventList);
        if (eventList != null&&eventList.Count>0)
        {
            foreach (var item in eventList)
            {
                if (item != null && item.gameObject != null && item.BCUIndex == index)
                {

                    ActionGroupController.instance.OnTriggerPlayOneAction(item);
                }
            }
        }
        eventList = null;
    }
    
    /// <summary>
    /// 重试按钮-触发
    /// </summary>
    void OnRetry()
    {
        Event_ComponentDict.TryGetValue((int)StoryEvent.Event_Retry, out eventList);
        InvokeEventActions();
    }

    /// <summary>
    /// Each call replaces every list, so earlier registrations are dropped. Groups are filed under
    /// their ActionEvent, and repeats are skipped.
    /// </summary>
    public void RegistComponentsEvent()
    {
        foreach (var storyEvent in System.Enum.GetValues(typeof(StoryEvent)))
        {
            Event_ComponentDict[(int)((StoryEvent)storyEvent)] = new List<ActionGroup>();
        }
        ActionGroup actionGroup = null;
        //来自控制器
        foreach (var go in MapCreater.instance.allPlacedComponents)
        {
            actionGroup = go.SelfActionGroup;

            if (actionGroup != null && !Event_ComponentDict[(int)actionGroup.ActionEvent].Contains(actionGroup))
            {
                Event_ComponentDict[(int)actionGroup.ActionEvent].Add(actionGroup);
            }
            actionGroup = null;
        }
        
    }

    /// <summary>
    /// 直接按事件号调用
    /// </summary>
    /// <param name="triggerComponent"></param>
    void InvokeEventActions(ComponentBase triggerComponent = null)
    {
        if (eventList != null && eventList.Count > 0)
        {
            foreach (var item in eventList)
            {
                if (item != null && item.gameObject != null)
                {
                    //比如day1_retry面在Day2场景下则无法触发
                    if (triggerComponent == null)//没传进来要求比对
                    {
                        ActionGroupController.instance.OnTriggerPlayOneAction(item);
                    }
                    else if (item.SelfComponent == triggerComponent)
                    {
                        ActionGroupController.instance.OnTriggerPlayOneAction(item);
                    }
                }
            }
        }


        eventList = null;
    }
}
