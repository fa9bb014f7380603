/*
 * Base class for timed story actions. StartAction runs OnStartAction and DoAction, and the
 * controller's shared timer then calls OnActionCenterTimerRun every tick until timer passes
 * ActionLastTime, when EndAction marks the action over. An action that is over ignores StartAction
 * until ResetAction clears its flags. Subclasses save and load their own fields through the
 * virtual JSON pair, and the TypePath written on save is what ActionGroup passes to reflection
 * when it rebuilds the list.
 */
using UnityEngine;
using LitJson;
using System;
using System.Reflection;

/// <summary>
/// 动作基类
/// </summary>
[Serializable]
public class ActionBase : ICloneable {
    /// <summary>
    /// 动作类型
    /// </summary>
    public int ActionType;
    /// <summary>
    /// 动作预期运行时间
    /// </summary>
    public float ActionLastTime = 0;
    /// <summary>
    /// 储存从脚本Type.FullName+Type.Namespace
    /// </summary>
    private string TypePath {
        get {
            return MethodInfo.GetCurrentMethod().DeclaringType.FullName + MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }
    /// <summary>
    /// 表示动作是否完毕了
    /// </summary>
    public bool IsActionOver = false;
    /// <summary>
    /// 表示动作是否在执行中
    /// </summary>
    public bool IsRunning = false;
    /// <summary>
    /// 计时器 从0开始计时
    /// </summary>
    protected float timer;

    protected float countdownTimer;


    public bool PlayWhenSkip { get; set; }
    /// <summary>
    /// 编辑器里面允许操作检验
    /// </summary>
    public bool CouldTestPlay { get; set; }

    public bool CoundReset { get; set; }

    /// <summary>
    /// 加载信息
    /// </summary>
    /// <param name="jsonData"></param>
    public virtual void LoadFromJsonData(JsonData jsonData) {
        // JSON numbers come back as double, so the value is unboxed as double before it is
        // narrowed to float.
        ActionLastTime = (float)((double)jsonData["ActionLastTime"]);
    }

    /// <summary>
    /// 保存信息，注意TypeName的信息，到时候反射回来
    /// </summary>
    /// <returns></returns>
    public virtual JsonData SaveToJsonData() {
        JsonData jsonData = new JsonData();
        jsonData["ActionLastTime"] = ActionLastTime;
        jsonData["TypePath"] = TypePath;
        return jsonData;
    }
    /// <summary>
    /// 编辑器用
    /// </summary>
    public virtual void SetDefaultParameters() { 
    
    }

    public virtual void OnActionCenterTimerRun() {
        // Both timers move by the fixed controller interval, not by frame time. With 0.02 and
        // ActionLastTime 1.0, the action ends on the first tick where timer exceeds 1.0, roughly
        // 50 ticks in.
        timer += ActionGroupController.ActionTimerInvertal;

        countdownTimer -= ActionGroupController.ActionTimerInvertal;
        if (timer > ActionLastTime) {
            OnActionOver();

            EndAction();
        }
    }

    /// <summary>
    /// 执行Action
    /// </summary>
    public virtual void StartAction() {
        if (IsActionOver) {
            return;
        }
        countdownTimer = ActionLastTime;
        OnStartAction();
        IsRunning = true;
        DoAction();
        // A zero or negative duration ends right after DoAction, so the action needs no timer
        // tick.
        if (ActionLastTime <= 0) {
            EndAction();
        } 
    }

    /// <summary>
    /// 需要实现的执行动作接口
    /// </summary>
    public virtual void DoAction() {

    }

    /// <summary>
    /// 停止Action
    /// </summary>
    public virtual void StopAction() {
        IsRunning = false;
    }

    /// <summary>
    /// 动作执行完毕
    /// </summary>
    public virtual void EndAction() {
        StopAction();
        IsActionOver = true;
    }

    /// <summary>
    /// 子类实现这个函数来获取 ActionLastTime
    /// </summary>
    public virtual void OnStartAction() {
    }

    public virtual void OnActionOver() {
        
    }
    /// <summary>
    /// 将动作状态重置，下次可以执行
    /// </summary>
    public virtual void ResetAction() {
        // countdownTimer is left as it is here because StartAction sets it again.
        timer = 0;
        IsRunning = false;
        IsActionOver = false;
    }
    public virtual object Clone() {
        // MemberwiseClone makes a shallow copy, so reference-type fields are shared with the
        // source action.
        return MemberwiseClone();
    }
}
