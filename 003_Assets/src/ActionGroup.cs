/*
 * Holds an ordered list of actions tied to a plot and a trigger event, loads and saves them as
 * JSON, and runs them one after another in a coroutine. RunAction calls DoNextAction, which starts
 * the action at ActionIndex and passes straight over zero-length or already finished ones, then
 * waits until that action reports over or the group is stopped. Timed actions normally finish
 * because ActionGroupController ticks CurrentAction while the group is in its playing list.
 * talkPlayed is set when a run completes and lets later runs skip talk actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;

/// <summary>
/// 动作组通常包含一系列的动作，当一个事件发生时将触发动作组
/// 动作组会保证一定的运行顺序，一般情况下按照ActionList里面的列表运行
/// </summary>
[Serializable]
public class ActionGroup : MonoBehaviour {
    /// <summary>
    /// -1 means no plot, and ActionGroupController then never blocks the group on plot progress.
    /// </summary>
    public int PlotID = -1;
    /// <summary>
    /// ActionGroup被跳过了就直接删除，一般用于剧情
    /// </summary>
    public bool SkipActionGroup = false;
    /// <summary>
    /// 是否是临时动作组(只有JustTalk里面的会被设置为true)
    /// </summary>
    public bool IsTempActionGroup = false;
    public StoryEvent ActionEvent;

    /// <summary>
    /// 动作挂接的组件
    /// </summary>
    private ComponentBase selfComponent;
    /// <summary>
    /// Looked up on first access and cached. If the GameObject has no ComponentBase the result
    /// stays null, so the lookup repeats on each access.
    /// </summary>
    public ComponentBase SelfComponent {
        get {
            if (selfComponent == null) {
                selfComponent = GetComponent<ComponentBase>();
            }
            return selfComponent;
        }
    }

    /// <summary>
    /// 用于识别摧毁事件的包含组件
    /// </summary>
    public int BCUIndex;

    //组件
    public int ComponentID = -1;
    /// <summary>
    /// action列表
    /// </summary>
    public List<ActionBase> ActionList = new List<ActionBase>();
    /// <summary>
    /// 当前的action，记录正在做的事情
    /// </summary>
    public ActionBase CurrentAction;
    /// <summary>
    /// 当前action的编号
    /// </summary>
    public int ActionIndex = 0;
    /// <summary>
    /// 所有动作已经执行完毕
    /// </summary>
    public bool IsAllOver = false;
    /// <summary>
    /// 动作组是否在运行
    /// </summary>
    public bool IsRunning = false;
    /// <summary>
    /// 是否播放过对话
    /// </summary>
    public bool talkPlayed = false;

    void Start() {
        talkPlayed = false;
    }

    private ReTriggerAction m_TempReTriggerAction;
    #region 保存和加载信息的函数 ，注意 Savexxx 中更新TypePath

    public virtual void LoadFromJsonData(JsonData jsonData) {
        ActionList.Clear();

        // Any failure in this block is swallowed, such as a missing PlotID key or an unknown plot
        // whose model comes back null. SkipActionGroup is then left unchanged and loading goes on.
        try {
            PlotID = (int)jsonData["PlotID"];
            var plotModel = PlotManager.instance.FindPlotModelById(PlotID);
            if(plotModel.IsFinished) {
                //这个ActionGroup跳过去 当游戏开始后直接精准跳过
                SkipActionGroup = true;
            }
        } catch (Exception) {
        }

        ComponentID = (int)jsonData["ComponentID"];
        //平台绑定 默认状态下的触发事件是触发方式
        ActionEvent = (StoryEvent)((int)jsonData["ActionEvent"]);
        // BCUIndex is only kept for the destroyed-event trigger, matching what SaveToJsonData
        // writes.
        if (ActionEvent == StoryEvent.Event_OnBCUDestroyed) {
            if (jsonData.Contains("BCUIndex")) {
                BCUIndex = (int)jsonData["BCUIndex"];
            }
        }
        if (jsonData.Contains("ActionInfos")) {
            var ActionInfos = jsonData["ActionInfos"];
            for (int i = 0; i < ActionInfos.Count; i++) {
                //反射
                ActionBase actionTemp = (ActionBase)Activator.CreateInstance(Type.GetType((string)ActionInfos[i]["TypePath"]), true);
                actionTemp.LoadFromJsonData(ActionInfos[i]);
                ActionList.Add(actionTemp);
            }
        }
        // Groups whose plot is finished are queued so ActionGroupController.PlaySkipActions can
        // replay their PlayWhenSkip actions later.
        if (SkipActionGroup) {
            ActionGroupController.instance.SkipActionGroupList.Add(this);
        }
    }

    public virtual JsonData SaveToJsonData() {
        print("SaveGroupAction");
        JsonData jsonData = new JsonData();

        jsonData["PlotID"] = PlotID;
        jsonData["ComponentID"] = ComponentID;
        //平台绑定
        jsonData["ActionEvent"] = (int)ActionEvent;
        if (ActionEvent == StoryEvent.Event_OnBCUDestroyed) {
            jsonData["BCUIndex"] = BCUIndex;
        }

        // An empty list writes no ActionInfos key, and LoadFromJsonData treats a missing key as no
        // actions.
        if (ActionList.Count > 0) {
            jsonData["ActionInfos"] = new JsonData();
            foreach (ActionBase action in ActionList) {
                jsonData["ActionInfos"].Add(action.SaveToJsonData());
            }
        }

        return jsonData;
    }
    #endregion
    #region 一些函数

    /// <summary>
    /// 添加动作方法
    /// </summary>
    public void AddAction(ActionBase action) {
        ActionList.Add(action);
    }

    /// <summary>
    /// 添加一列动作
    /// </summary>
    /// <param name="actionList"></param>
    public void AddActionList(List<ActionBase> actionList) {
        ActionList.AddRange(actionList);
    }

    /// <summary>
    /// 添加一列Talk类动作
    /// </summary>
    /// <param name="talkId"></param>
    public void AutoAddSomeTalkPart(int talkId) {
        // Follows the NextTalkId chain from talkId, adding one TalkAction per model. It stops at
        // -1 or at the first id with no model, and an unknown starting id adds nothing.
        var talkModel = TalkMsgManager.instance.FindTalkModelById(talkId);
        if (talkModel == null) {
            return;
        }

        TalkAction talkAction = new TalkAction();

        talkAction.SetModel(talkModel);
        ActionList.Add(talkAction);

        while (talkModel.NextTalkId != -1) {
            talkModel = TalkMsgManager.instance.FindTalkModelById(talkModel.NextTalkId);
            if (talkModel == null) {
                break;
            }
            talkAction = new TalkAction();
            talkAction.SetModel(talkModel);
            ActionList.Add(talkAction);
        }
    }

    /// <summary>
    /// 泛型获取Action信息
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetAction<T>() {
        // Returns the first action of type T in list order, or default (null for classes) when
        // none match.
        foreach (ActionBase actionBase in ActionList) {
            if (actionBase is T) {
                return (T)((object)actionBase);
            }
        }
        return default(T);
    }
    #endregion

    #region 动作组操作函数



    /// <summary>
    /// 将该动作组重置，重置后，动作组处于未运行状态，可以再次触发动作组运行
    /// </summary>
    public void ReSetActionGroup() {

        StopActionGroup();
        foreach (ActionBase action in ActionList) {
            action.ResetAction();
        }
        IsRunning = false;
        IsAllOver = false;
        ActionIndex = 0;
    }

    public void ResetSomeAction() {
        StopActionGroup();
        foreach (ActionBase action in ActionList) {
            // Only actions flagged CoundReset are cleared. The others stay over and are passed
            // over when the group runs again.
            if (action.CoundReset) {
                action.ResetAction();
            }
        }
        IsRunning = false;
        IsAllOver = false;
        ActionIndex = 0;

        // Rearms the trigger so the event can fire this group again. The cast requires the
        // attached component to be an EventTrigger.
        if (SelfComponent != null) {
            ((EventTrigger)SelfComponent).ReSetTriggerFlag();
        }
    }
    /// <summary>
    /// 运行动作组
    /// </summary>
    public void StartRunActionGroup() {
        IsRunning = true;
        // Looked up once per run so DoNextAction can check skipTalk without searching the list for
        // every action.
        m_TempReTriggerAction = this.GetAction<ReTriggerAction>();
        // Started by name so StopActionGroup and GroupActionEnd can stop it through StopCoroutine
        // with the same name.
        StartCoroutine("RunAction");
    }

    /// <summary>
    /// 停止动作组运行
    /// </summary>
    public void StopActionGroup() {
        if (IsRunning) {
            print("Stop GroupAction");
            foreach(ActionBase item in ActionList) {
                if (item is TalkAction ) {
                    // Talk actions are left running once the group has completed a full run.
                    if(!talkPlayed) {
                        item.StopAction();
                    }
                } else {
                    item.StopAction();
                }
            }
            StopCoroutine("RunAction");
            IsRunning = false;
            // ActionIndex is kept, so a later StartRunActionGroup goes on from the same action
            // unless the group is reset.
            CurrentAction = null;
        }
    }

    /// <summary>
    /// 恢复ActionGroup，应该在暂停后调用，执行动作组
    /// </summary>
    public void ResumeActionGroup() {
        if (!IsRunning) {
            StartRunActionGroup();
        }
    }

    /// <summary>
    /// 检查后续还有没有正在执行的动作
    /// </summary>
    /// <returns></returns>
    bool CheckNextAction() {
        if (ActionIndex >= ActionList.Count)
            return false;

        return true;
    }




    /// <summary>
    /// 运行动作，协程实现
    /// </summary>
    /// <returns></returns>
    IEnumerator RunAction() {
        while (!IsAllOver) {
            DoNextAction();

            if (CurrentAction != null) {
                // Leaves the wait when the group is stopped, the current action is cleared, or the
                // action reports over after controller ticks.
                yield return new WaitUntil(() => {
                    return !IsRunning || CurrentAction == null || CurrentAction.IsActionOver;
                });
                // A stop exits without advancing ActionIndex, so resuming starts the interrupted
                // action again.
                if (!IsRunning)
                    yield break;
                ActionIndex++;
            } else {
                yield break;
            }
        }
    }

    /// <summary>
    /// 做下一个动作
    /// </summary>
    void DoNextAction() {
        // Example: for the list [A of 0s, B of 2s], the call starts A, sees its zero length,
        // advances and recurses to start B, then returns with B current for RunAction to wait on.
        // After B, the next call finds no action left and ends the group.
        if (CheckNextAction()) {
            CurrentAction = ActionList[ActionIndex];
            // If a skipTalk ReTriggerAction is present and an earlier run completed, talk actions
            // get duration 0 without being started, so the check below passes them at once. The
            // changed duration stays on the action.
            if (m_TempReTriggerAction != null && m_TempReTriggerAction.skipTalk) {
                if (CurrentAction is TalkAction) {
                    if (!talkPlayed) {
                        CurrentAction.StartAction();
                    } else {
                        CurrentAction.ActionLastTime = 0;
                    }
                } else {
                    CurrentAction.StartAction();
                }
            } else {
                CurrentAction.StartAction();
            }
            
            if (CurrentAction.ActionLastTime <= 0 || CurrentAction.IsActionOver) {
                ActionIndex++;
                DoNextAction();
            }
        } else {
            // Reached when ActionIndex passes the end, including an empty list on the first call.
            GroupActionEnd();
        }

    }

    /// <summary>
    /// 动作组中的所有动作都执行完毕 动作组运行完毕
    /// </summary>
    void GroupActionEnd() {
        StopCoroutine("RunAction");
        IsAllOver = true;
        IsRunning = false;
        CurrentAction = null;
        // Records that a full run happened, which the skipTalk path and StopActionGroup use on
        // later runs.
        talkPlayed = true;
        if (IsTempActionGroup) {
            // Temporary groups built by the controller remove their own GameObject once finished.
            Destroy(gameObject);
        }
    }
    #endregion
}
