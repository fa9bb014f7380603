/*
 * Base class for timed hazards: while running, TimerCount fires every 0.1 s, waits out startDelay,
 * then cycles the trap through active, lasting and inactive phases by calling virtual hooks that
 * subclasses fill in. In multiplayer only the server advances Timer, and phase changes go through
 * DoAction_Net, which either broadcasts them through NetComponent or runs them locally; clients
 * receive them in OnSyncActionCallBack. Editor sliders and the JSON methods expose and persist
 * cool-down, duration, start delay and size.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

/// <summary>
/// 陷阱之类的
/// </summary>
public class Trap : ComponentBase {
    public float coolDown = 1.5f;
    public float lastTime = 1.5f;
    public float startDelay = 0;

    protected float m_Timer = 0;
    public float size{
        get{
            return transform.localScale.x;
        }
        set{
            transform.localScale = new Vector3(value, value, value);
        }
    }
    protected float Timer{
        get{
            return m_Timer;
        }
        set{
            m_Timer = value;
        }
    }
    public override void Run ()
    {
        base.Run ();
        // Starts ticking immediately and resets the start-delay clock; Timer itself is cleared by
        // Reset during Stop.
        InvokeRepeating("TimerCount", 0, TIMER_INVERTAL);
        m_TempTime = 0;
    }
    public override void Stop ()
    {
        base.Stop ();
        // Reset(false) also clears pause, so a stopped trap is not left paused.
        Reset();
        CancelInvoke("TimerCount");
    }
    #region 网游
    /// <summary>
    /// When sync is needed, non-server instances return at once, and the server broadcasts the
    /// action instead of running the switch itself.
    /// </summary>
    public void DoAction_Net(TrapActionType actionType, string parameters = null){
        //是否需要同步，联网模式下才需要同步
        bool needSync = IsNeedSync();
        //非服务器端不用管
        if(needSync && NetworkServer.active == false){
            return;
        }

        //需要同步，则把需要做的动作使用网络广播
        if(needSync){
            GetComponent<NetComponent>().DoActionSync((int)actionType, parameters);
        }else{
            //服务器执行动作
            switch (actionType)
            {
                case TrapActionType.SyncTimer:
                    SyncTimerAction(Timer);
                    break;
                case TrapActionType.OnTrapActive:
                    OnTrapActive();
                    break;
                case TrapActionType.OnTrapDeActive:
                    OnTrapDeactive();
                    break;
            }
        }  
    }

    public override void OnSyncActionCallBack (int actionIndex, string parameters)
    {
        base.OnSyncActionCallBack (actionIndex, parameters);
        // Actions that arrive while paused are dropped, timer syncs included.
        if(isPause)
            return;
        
        //客户端，同步执行
        switch ((TrapActionType)actionIndex)
        {
            case TrapActionType.SyncTimer:
                // The timer arrives as text and is parsed back to a float.
                SyncTimerAction(float.Parse(parameters));
                break;
            case TrapActionType.OnTrapActive:
                OnTrapActive();
                break;
            case TrapActionType.OnTrapDeActive:
                OnTrapDeactive();
                break;
        }
    }

    
    public void SyncTimerAction(float timer){
        Timer = timer;
    }
    #endregion

    protected const float TIMER_INVERTAL = 0.1f;
    protected virtual void TimerCount(){
        if(isPause || isSwitchOn == false){
            // OnTrapPause runs once per paused stretch: m_HasDoPause stays true until a tick finds
            // the trap running again.
            if(m_HasDoPause == false){
                OnTrapPause();
                m_HasDoPause = true;
            }
        }else{
            m_HasDoPause = false;
        }
        //检查计时器是否允许计时
        if(CheckUpdateTimer() == false)
            return;

        // m_TempTime counts the start delay separately from Timer and is cleared only in Run, so
        // the delay applies once per run, not once per cycle. With startDelay 0.5, roughly the
        // first five ticks return here.
        m_TempTime += TIMER_INVERTAL;
        if(m_TempTime <= startDelay)
            return;

        //非服务器端不用管
        if(GameConfig.gameMode == GameMode.MultiPlaying)
        {
            if(NetworkServer.active == true)
            {
                Timer += TIMER_INVERTAL;
            }
        }
        else
        {
            Timer += TIMER_INVERTAL;
        }
        
        // With the defaults coolDown 1.5 and lastTime 1.5, the trap activates once Timer reaches
        // about 1.5, calls OnTrapLast on each tick up to about 3.0, and on the first tick past
        // that deactivates and restarts the cycle from 0.
        if(Timer >= coolDown)
        {
            if(m_HasDoActive == false)
            {
                if(GameConfig.gameMode == GameMode.MultiPlaying)
                {
                    DoAction_Net(TrapActionType.OnTrapActive);
                }
                else
                {
                    OnTrapActive();
                }
                // m_HasDoActive keeps activation to once per cycle, since Timer stays at or above
                // coolDown for the whole active phase.
                m_HasDoActive = true;
            }
            // The activation tick itself also falls through to OnTrapLast.
            if(Timer > lastTime + coolDown)
            {
                Timer = 0;
                if(GameConfig.gameMode == GameMode.MultiPlaying)
                {
                    DoAction_Net(TrapActionType.OnTrapDeActive);
                }
                else
                {
                    OnTrapDeactive();
                }
                m_HasDoActive = false;
            }
            else
            {
                OnTrapLast();
            }
        }
    }
    protected virtual void OnTrapActive(){
        
    }
    protected virtual void OnTrapLast(){
        
    }
    protected virtual void OnTrapPause(){
        
    }
    protected virtual void OnTrapDeactive(){
        
    }

    #region 检查是否可以操作计时器
    /// <summary>
    /// Subclasses can override this to gate timing on other conditions; the pause hook above still
    /// runs regardless of it.
    /// </summary>
    public virtual bool CheckUpdateTimer()
    {
        return !isPause && isSwitchOn;
    }
    #endregion 

    #region 重置陷阱
    float m_TempTime = 0;
    bool m_HasDoActive = false;
    bool m_HasDoPause = false;
    /// <summary>
    /// Leaves m_TempTime alone, so a reset in the middle of a run skips the start delay.
    /// </summary>
    public void Reset(bool pause = false){
        Timer = 0;
        m_HasDoActive = false;
        m_HasDoPause = false;
        isPause = pause;
    }
    #endregion

    #region 保存和读取
    public override LitJson.JsonData WriteToJsonData ()
    {
        JsonData jsonData = base.WriteToJsonData();
        jsonData["TrapSize"] = this.size;
        jsonData["ActiveTrapCD"] = coolDown;
        jsonData["ActiveTrapLastTime"] = lastTime;
        jsonData["StartDelay"] = startDelay;

        return jsonData;
    }

    public override void ConfigWithJsonData (JsonData jsonData)
    {
        base.ConfigWithJsonData (jsonData);
        try
        {
            // All four reads share one try block, so a missing or non-double key leaves that field
            // and every later one at its current value. LitJson holds these numbers as double,
            // hence the unbox before narrowing to float.
            coolDown = (float)(double)jsonData["ActiveTrapCD"];
            lastTime = (float)(double)jsonData["ActiveTrapLastTime"];
            size = (float)(double)jsonData["TrapSize"];
            startDelay = (float)(double)jsonData["StartDelay"];
        }
        catch (System.Exception)
        {
            
        }
    }
    #endregion

    #region Sliders
    protected CustomSlider mTrapActiveCDSlider;
    protected virtual CustomSlider trapActiveCDSlider{
        get{
            if(mTrapActiveCDSlider == null){
                // Each slider is built on first access under the custom UI and writes back through
                // TelvaTix.GetSliderValueOnShow; the ranges are 0–3 for cool-down, 1–5 for
                // duration, 0–5 for delay and 1–10 for size, stacked 25 units apart.
                mTrapActiveCDSlider = CommonTools.CreateSlider("激活间隔", new Vector3(0, -50, 0), 0f, 3f, coolDown, customUiController.GetRectTransform());
                mTrapActiveCDSlider.displayStyle = SliderDisplayStyle.Decimal;
                mTrapActiveCDSlider.onValueChanged.AddListener((float v) =>
                {
                    coolDown = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mTrapActiveCDSlider;
        }
    }
    protected CustomSlider mTrapLastTimeSlider;
    protected virtual CustomSlider trapLastTimeSlider{
        get{
            if(mTrapLastTimeSlider == null){
                mTrapLastTimeSlider = CommonTools.CreateSlider("持续时间", new Vector3(0, -75, 0), 1f, 5f, lastTime, customUiController.GetRectTransform());
                mTrapLastTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mTrapLastTimeSlider.onValueChanged.AddListener((float v) =>
                {
                    lastTime = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mTrapLastTimeSlider;
        }
    }
    protected CustomSlider mTrapStartDelayTimeSlider;
    protected virtual CustomSlider trapStartDelayTimeSlider{
        get{
            if(mTrapStartDelayTimeSlider == null){
                mTrapStartDelayTimeSlider = CommonTools.CreateSlider("初始化延迟", new Vector3(0, -100, 0), 0f, 5f, startDelay, customUiController.GetRectTransform());
                mTrapStartDelayTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mTrapStartDelayTimeSlider.onValueChanged.AddListener((float v) =>
                {
                    startDelay = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mTrapStartDelayTimeSlider;
        }
    }
    protected CustomSlider mTrapSizeSlider;
    protected virtual CustomSlider trapSizeSlider{
        get{
            if(mTrapSizeSlider == null){
                mTrapSizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -125, 0), 1f, 10f, size, customUiController.GetRectTransform());
                mTrapSizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mTrapSizeSlider.onValueChanged.AddListener((float v) =>
                {
                    size = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mTrapSizeSlider;
        }
    }
    #endregion

    #region 更新组件参数ui
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            // Calling each getter builds any slider not yet created, on deselection as well as on
            // selection.
            trapActiveCDSlider.gameObject.SetActive(value);
            trapLastTimeSlider.gameObject.SetActive(value);
            trapStartDelayTimeSlider.gameObject.SetActive(value);
            trapSizeSlider.gameObject.SetActive(value);
        }
    }
    #endregion
}
