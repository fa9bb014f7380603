/*
 * Runs a timed speed-boost pad. While running, FixedUpdate counts up to ActiveCD, sets ready and
 * fires the "Ready" animation trigger. When a collider named "Head" touches the child effect
 * collider while ready, the pad adds a Buff_SpeedUp to that object's root BuffManager and starts
 * the cooldown again. Run, Stop and Reset change the startRun, ready and timer fields that
 * FixedUpdate and DoEffect read. Size and the three tuning values are saved to JSON, loaded back,
 * and edited through sliders that are created on first use and shown only while the pad is
 * selected.
 */
using UnityEngine;
using UnityEngine.Events;
using LitJson;

public class AccelerateZoneNew : ComponentBase
{
    /// <summary>
    /// Percentage that DoEffect divides by 100 before giving it to the buff, so 100 becomes
    /// m_ChangePercent 1 and 50 becomes 0.5; its slider ranges from 0.1 to 200.
    /// </summary>
    public float speedChangeCount = 100;
    /// <summary>
    /// Copied into both lastTime and lastTimer of each new buff; its slider ranges from 1 to 5.
    /// </summary>
    public float buffLastTime = 5f;
    /// <summary>
    /// Cooldown that FixedUpdate adds Time.fixedDeltaTime toward before the pad becomes ready; its
    /// slider ranges from 3 to 8.
    /// </summary>
    public float ActiveCD = 3;


    private BoxCollider2D mRuntimeEffectCollider;
    /// <summary>
    /// startRun gates FixedUpdate, ready lets the next Head contact apply the buff, and timer holds
    /// the cooldown progress.
    /// </summary>
    bool startRun;
    bool ready;
    float timer = 0;


    private CustomSlider m_SizeSlider;
    private CustomSlider m_SpeedChangeCountSlider;
    private CustomSlider m_BuffLastTimeSlider;
    private CustomSlider m_ActiveCDTimeSlider;
    public float Size
    {
        get
        {
            return transform.localScale.x;
        }

        set
        {
            transform.localScale = new Vector3(value, value, value);
        }
    }

    /// <summary>
    /// Finds the "RuntimeEffectCollider" child and caches it on first access. The trigger-enter and
    /// trigger-exit handlers are subscribed only when the cache is filled, so they are not added
    /// again on later reads. Both events go to OnEnterEffect, so leaving the zone can also apply
    /// the buff if the pad is ready.
    /// </summary>
    BoxCollider2D runtimeEffectCollider
    {
        get
        {
            if (mRuntimeEffectCollider == null)
            {
                mRuntimeEffectCollider = transform.Find("RuntimeEffectCollider").GetComponent<BoxCollider2D>();
                mRuntimeEffectCollider.gameObject.GetComponent<CollisionChecker2D>().TriggerEnter2D += OnEnterEffect;
                mRuntimeEffectCollider.gameObject.GetComponent<CollisionChecker2D>().TriggerExit2D += OnEnterEffect;
            }
            return mRuntimeEffectCollider;
        }
    }

    private void OnEnterEffect(Collider2D other)
    {
        if (other.name == "Head")
        {
            DoEffect(other);
        }
    }

    /// <summary>
    /// timer starts at ActiveCD, so the pad is ready on the first physics step. With ActiveCD 3,
    /// that step makes timer 3.02 when fixedDeltaTime is 0.02, and 3.02 &gt;= 3.
    /// </summary>
    public override void Run()
    {
        base.Run();

        runtimeEffectCollider.enabled = true;
        startRun = true;
        timer = ActiveCD;
    }

    public override void Stop()
    {
        base.Stop();
        startRun = false;
        runtimeEffectCollider.enabled = false;
        Reset();
    }

    /// <summary>
    /// Fires "Trigger" and clears any pending "Ready" trigger, so a Ready already queued before
    /// Stop does not play later.
    /// </summary>
    void Reset()
    {
        animator.SetTrigger("Trigger");
        animator.ResetTrigger("Ready");
        ready = false;
        timer = 0;
    }

    /// <summary>
    /// Reports whether the pad may update: outside multiplayer this is just startRun, and in
    /// multiplayer TelvaTix.CheckCanRunNetAction() must also pass.
    /// </summary>
    bool CheckCanUpdate()
    {
        if (GameConfig.gameMode != GameMode.MultiPlaying)
        {
            return startRun;
        }
        else
        {
            return TelvaTix.CheckCanRunNetAction() && startRun;
        }

    }

    void FixedUpdate()
    {
        if (!startRun)
        {
            return;
        }

        // Once ready, the timer stops counting until DoEffect resets it.
        if (ready)
        {
            return;
        }

        timer += Time.fixedDeltaTime;
        // With ActiveCD 3 and a fixedDeltaTime of 0.02, about 150 steps pass after each trigger
        // before the pad is ready again.
        if (timer >= ActiveCD)
        {
            ready = true;
            animator.SetTrigger("Ready");
        }
    }

    void DoEffect(Collider2D other)
    {
        if (!ready)
        {
            return;
        }


        // Clears ready and timer before the buff is applied, so a second contact in the same frame
        // does nothing and the cooldown restarts from zero.
        ready = false;

        timer = 0;
        animator.SetTrigger("Trigger");

        // The buff goes on the root object of the Head collider's hierarchy, not on the Head
        // object itself.
        BuffManager buffManager = other.transform.root.GetComponent<BuffManager>();
        Buff_SpeedUp speedUp = (Buff_SpeedUp)buffManager.AddBuff<Buff_SpeedUp>();
        speedUp.m_ChangePercent = speedChangeCount / 100;
        speedUp.lastTime = speedUp.lastTimer = buffLastTime;
        speedUp.OnDoEffect();

        // The sound plays only when the pad is visible; the buff is applied either way.
        if (isVisible)
        {
            AudioManager.instance.Play2DSE(SE.speed);
        }
    }

    /// <summary>
    /// Float values are stored as doubles; ConfigWithJsonData casts them back through double, under
    /// the same four keys.
    /// </summary>
    public override JsonData WriteToJsonData()
    {
        JsonData jd = base.WriteToJsonData();

        jd["Size"] = (double)Size;
        jd["SpeedChangeCount"] = (double)speedChangeCount;
        jd["BuffLastTime"] = (double)buffLastTime;
        jd["ActiveCD"] = (double)ActiveCD;

        return jd;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        Size = (float)(double)jsonData["Size"];
        speedChangeCount = (float)(double)jsonData["SpeedChangeCount"];
        buffLastTime = (float)(double)jsonData["BuffLastTime"];
        ActiveCD = (float)(double)jsonData["ActiveCD"];
    }

    CustomSlider sizeSlider
    {
        get
        {
            if (m_SizeSlider == null)
            {
                // The slider is parented under customUiController and starts at the current Size;
                // its listener writes the shown value back through TelvaTix.GetSliderValueOnShow.
                m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50, 0), 1, 10, Size, customUiController.GetRectTransform());
                m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_SizeSlider.onValueChanged.AddListener((v) =>
                {
                    Size = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_SizeSlider;
        }
    }

    CustomSlider speedChangeCountSlider
    {
        get
        {
            if (m_SpeedChangeCountSlider == null)
            {
                m_SpeedChangeCountSlider = CommonTools.CreateSlider("加速百分比", new Vector3(0, -75, 0), 0.1f, 200f, speedChangeCount, customUiController.GetRectTransform());
                m_SpeedChangeCountSlider.displayStyle = SliderDisplayStyle.Percent;
                m_SpeedChangeCountSlider.onValueChanged.AddListener((v) =>
                {
                    speedChangeCount = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_SpeedChangeCountSlider;
        }
    }

    CustomSlider buffLastTimeSlider
    {
        get
        {
            if (m_BuffLastTimeSlider == null)
            {
                m_BuffLastTimeSlider = CommonTools.CreateSlider("效果持续时间", Vector3.zero, 1, 5, buffLastTime, customUiController.GetRectTransform());
                m_BuffLastTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_BuffLastTimeSlider.onValueChanged.AddListener((v) =>
                {
                    buffLastTime = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_BuffLastTimeSlider;
        }
    }

    CustomSlider activeCDTimeSlider
    {
        get
        {
            if (m_ActiveCDTimeSlider == null)
            {
                m_ActiveCDTimeSlider = CommonTools.CreateSlider("供给间隔", new Vector3(0, -25, 0), 3, 8, ActiveCD, customUiController.GetRectTransform());
                m_ActiveCDTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_ActiveCDTimeSlider.onValueChanged.AddListener((v) =>
                {
                    ActiveCD = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_ActiveCDTimeSlider;
        }
    }

    /// <summary>
    /// Reading each slider property here creates any slider not yet built, so the first change of
    /// selection builds all four.
    /// </summary>
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            sizeSlider.gameObject.SetActive(value);
            speedChangeCountSlider.gameObject.SetActive(value);
            buffLastTimeSlider.gameObject.SetActive(value);
            activeCDTimeSlider.gameObject.SetActive(value);
        }
    }

    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;

            // Applies the rotation angle kept by the base class after the base setter has changed
            // the facing direction.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, m_RotatingAngle));
        }
    }
}
