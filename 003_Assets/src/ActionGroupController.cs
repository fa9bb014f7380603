/*
 * Keeps the list of playing action groups and drives their timing. Awake starts a repeating tick
 * every ActionTimerInvertal seconds, and each tick advances the current action of every playing
 * group, then drops groups that have finished. Groups join the list through
 * OnTriggerPlayOneAction, which first rejects groups whose plot is already finished. Temporary
 * groups are built on child GameObjects for one-off actions and for replays of skipped plots, and
 * they destroy themselves when done.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionGroupController : MonoBehaviour {
    /// <summary>
    /// 动作组控制器负责触发动作组的运行 与结束
    /// 持有一系列的动作组，设定动作组的执行顺序
    /// </summary>
    ///
    /// <summary>
    /// 这个一定是不会被摧毁的动作组
    /// </summary>
    public static ActionGroupController instance;
    /// <summary>
    /// 轮训动作计时器
    /// </summary>
    public static float ActionTimerInvertal = 0.02f;
    public ActionGroup LastTriggerActionGroup;

    public List<ActionGroup> playingActionGroup = new List<ActionGroup>();

    List<ActionGroup> tempActionGroup = new List<ActionGroup>();

    private ActionBase CurrentAction;

    public List<ActionGroup> SkipActionGroupList = new List<ActionGroup>();

    /// <summary>
    /// 将所有跳过的ActionGroup动作选择性的进行播放
    /// </summary>
    public void PlaySkipActions() {
        List<ActionBase> temp = new List<ActionBase>();
        foreach (var item in SkipActionGroupList) {
            foreach (var info in item.ActionList) {
                if (info.PlayWhenSkip) {
                    // Clones are played so the skipped group's own actions keep their state.
                    temp.Add((ActionBase)info.Clone());
                }
            }
            // Each skipped group gets its own temporary group. temp is cleared only after
            // AddActionList copied its items, so the next group starts from an empty list.
            if (temp.Count > 0) {
                GameObject go = new GameObject("TempActionGroup");
                go.transform.SetParent(instance.transform);
                var tempAG = go.AddComponent<ActionGroup>();
                tempAG.AddActionList(temp);
                tempAG.IsTempActionGroup = true;
                instance.OnTriggerPlayOneAction(tempAG);
            }
            temp.Clear();
        }
        SkipActionGroupList.Clear();
    }
    // Use this for initialization
    void Start() {

    }

    void Awake() {
        instance = this;
        // The repeat rate is read once here, while ActionBase adds ActionTimerInvertal on every
        // tick, so changing the field later makes action timers drift from real time.
        InvokeRepeating("ActionCenterTimerCount", 0, ActionTimerInvertal);
    }

    void ActionCenterTimerCount() {
        tempActionGroup.Clear();
        foreach (ActionGroup group in playingActionGroup) {
            CurrentAction = group.CurrentAction;
            if (CurrentAction != null && !CurrentAction.IsActionOver) {
                CurrentAction.OnActionCenterTimerRun();
            }
            // Finished groups are gathered first and removed after the loop, because removing from
            // playingActionGroup while iterating it would throw.
            if (group.IsAllOver && !tempActionGroup.Contains(group)) {
                tempActionGroup.Add(group);
            }
        }

        foreach (ActionGroup group in tempActionGroup) {
            playingActionGroup.Remove(group);
        }
    }
    /// <summary>
    /// 重新开始当前动作组
    /// </summary>
    public void ReStartCurrentActionGroup() {
        foreach (ActionGroup actionGroup in playingActionGroup) {
            actionGroup.ReSetActionGroup();
            actionGroup.StartRunActionGroup();
        }
        // When nothing is playing, the last triggered group is reset and replayed instead. In map
        // editing with no such group, the group open in the editor is used.
        if (playingActionGroup.Count <= 0) {
            if (LastTriggerActionGroup == null && GameConfig.gameMode == GameMode.MapEditing) {
                LastTriggerActionGroup = ActionGroupEditPanel.instance.CurrentEditActionGroup;
            }
            if (LastTriggerActionGroup == null) {
                return;
            }
            LastTriggerActionGroup.ReSetActionGroup();
            OnTriggerPlayOneAction(LastTriggerActionGroup);
        }
    }

    /// <summary>
    /// 暂停当前动作组
    /// </summary>
    public void StopCurrentGroupAction() {
        foreach (ActionGroup actionGroup in playingActionGroup) {
            if (actionGroup != null && actionGroup.gameObject && !actionGroup.IsAllOver) {
                actionGroup.ResetSomeAction();
            }
        }
        // Cleared so ReStartCurrentActionGroup does not fall back to a stopped group when the
        // playing list is empty.
        LastTriggerActionGroup = null;
    }


    /// <summary>
    /// 检查动作组是否能被触发
    /// </summary>
    /// <param name="actionGroup"></param>
    /// <returns></returns>
    public bool CheckCanActionGroupTrigger(ActionGroup actionGroup) {
        // Only a plot that exists and is finished blocks the group. A PlotID of -1 or an unknown
        // plot id lets it run.
        if (actionGroup.PlotID != -1) {
            var plotModel = PlotManager.instance.FindPlotModelById(actionGroup.PlotID);

            if (plotModel != null && plotModel.IsFinished) {
                return false;
            }
            return true;
        } else {
            return true;
        }
    }

    /// <summary>
    /// 触发并播放动作组
    /// </summary>
    /// <param name="actionGroup"></param>
    public void OnTriggerPlayOneAction(ActionGroup actionGroup) {
        if (!CheckCanActionGroupTrigger(actionGroup)) {
            return;
        }

        // The list holds each group once, but StartRunActionGroup is still called for a group that
        // is already present.
        if (!playingActionGroup.Contains(actionGroup)) {
            playingActionGroup.Add(actionGroup);
        }
        LastTriggerActionGroup = actionGroup;
        LastTriggerActionGroup.StartRunActionGroup();
    }

    /// <summary>
    /// 播放临时Talk动作
    /// </summary>
    /// <param name="action"></param>
    public void PlayerTempTalkAction(ActionBase action) {
        // The action is dropped while a talk is already showing.
        if (TalkMsgUI.instance.isPlaying) {
            return;
        }
        GameObject go = new GameObject("TempActionGroup");
        go.transform.SetParent(instance.transform);
        var actionGroup = go.AddComponent<ActionGroup>();
        actionGroup.AddAction(action);
        actionGroup.IsTempActionGroup = true;
        instance.OnTriggerPlayOneAction(actionGroup);

    }

    public void PlayerActionList(List<ActionBase> infoList) {
        GameObject go = new GameObject("TempActionGroup");
        go.transform.SetParent(instance.transform);
        var tempAG = go.AddComponent<ActionGroup>();
        tempAG.AddActionList(infoList);
        tempAG.IsTempActionGroup = true;
        instance.OnTriggerPlayOneAction(tempAG);
    }
}
