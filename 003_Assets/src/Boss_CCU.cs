/*
 * Runs the boss core, which counts destroyed control units and periodically orders robot spawns.
 * Each Boss_BCU reports through the static current instance, which Run sets and Stop clears.
 * Corner units set one of four static flags that gate the center unit, and every report shortens
 * the spawn interval. While the core is working, FixedUpdate cycles a timer: past ActiveInterval
 * it picks a robot type and broadcasts a pre-spawn warning, and after warningTime more it
 * broadcasts the spawn that factories act on.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Boss_CCU : ComponentBase
{
    /// <summary>
    /// Shared by all instances. Indices 0–3 map to LeftUpper, RightUpper, LeftBottom and
    /// RightBottom.
    /// </summary>
    private static bool[] flags = new bool[4];
    public static Boss_CCU current
    {
        get;
        private set;
    }
    public List<GameObject> CreateList;
    public float ActiveInterval = 10f;
    public GameObject bossRobotPrefab;
    public GameObject dropHelperPrefab;
    private int m_BCUDestroyedCount;
    private float warningTime = 1f;

    public static void SetFlags(bool value)
    {
        for (int i = 0; i < flags.Length; i++)
        {
            flags[i] = value;
        }
    }
    /// <summary>
    /// Returns true only when all four corners have reported.
    /// </summary>
    public static bool GetFlags()
    {
        for (int i = 0; i < flags.Length; i++)
        {
            if (!flags[i])
            {
                return false;
            }
        }
        return true;
    }

    public bool StartWorking;
    private float timer;
    private bool warningFlag;
    private Boss_RobotFactory.RobotType m_NextRobotType;

    public override void Destroy()
    {
        base.Destroy();
        animator.SetTrigger("Dead");
    }

    public void OnBCU_Destroy(Boss_BCU bcu)
    {
        // Each report lowers the interval by one second, down to a floor of 2. Starting from 10,
        // it becomes 9 after the first unit and 6 after four.
        ActiveInterval--;
        if (ActiveInterval < 2f)
        {
            ActiveInterval = 2f;
        }
        switch (bcu.BcuType)
        {
            case Boss_BCU.BCU_TYPE.Center:
                // Center destroys the core instead of setting a flag.
                Destroy();
                break;
            case Boss_BCU.BCU_TYPE.LeftUpper:
                flags[0] = true;
                animator.SetTrigger("LU_Dead");
                break;
            case Boss_BCU.BCU_TYPE.RightUpper:
                flags[1] = true;
                animator.SetTrigger("RU_Dead");
                break;
            case Boss_BCU.BCU_TYPE.LeftBottom:
                flags[2] = true;
                animator.SetTrigger("LD_Dead");
                break;
            case Boss_BCU.BCU_TYPE.RightBottom:
                flags[3] = true;
                animator.SetTrigger("RD_Dead");
                break;
        }
        m_BCUDestroyedCount++;
        // The count is capped at 5 before it is broadcast to story listeners.
        if (m_BCUDestroyedCount > 5)
        {
            m_BCUDestroyedCount = 5;
        }
        Messenger.Broadcast<int>(StoryEvent.Event_OnBCUDestroyed.ToString(), m_BCUDestroyedCount);
        Messenger.Broadcast<Boss_BCU.BCU_TYPE>("StoryMode_BCU_Destroyed", bcu.BcuType);
    }

    private bool CheckCanUpdate()
    {
        // An interval at or near zero stops the cycle. In multiplayer the cycle runs regardless of
        // switch state or destruction.
        if (ActiveInterval <= 0.01)
        {
            return false;
        }
        if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            return true;
        }
        return StartWorking && !hasDestroyed;
    }
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Run()
    {
        base.Run();
        current = this;
        warningFlag = false;
        // Clears the shared flags, the count and the interval so each play starts fresh.
        SetFlags(false);
        m_BCUDestroyedCount = 0;
        ActiveInterval = 10f;
    }

    public override void Stop()
    {
        base.Stop();
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            animator.SetTrigger("Reset");
            StartWorking = false;
        }
        current = null;
    }
    public override JsonData WriteToJsonData()
    {
        return base.WriteToJsonData();
    }
    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
        }
    }
    public override void OnSwitchOn()
    {
        // This guard makes repeated switch-on calls do nothing, so each switch-on creates one boss
        // robot.
        if (isSwitchOn)
        {
            return;
        }
        base.OnSwitchOn();
        animator.SetTrigger("Open");
        StartWorking = true;
        CreateBossRobot();
    }

    private void CreateBossRobot()
    {
        // Both objects start far off the map. The helper then throws the robot to a point 1.28
        // below and 2.56 left of the core (two and four 0.64 steps), which relies on current
        // having been set by Run.
        Vector3 pos = new Vector3(10000f, 10000f);
        DropHelper helper = GameObject.Instantiate(dropHelperPrefab, pos, Quaternion.identity, MapCreater.instance.componentLayer).GetComponent<DropHelper>();
        helper.transform.localScale = new Vector3(2f, 2f, 2f);
        BossRobot robot = GameObject.Instantiate(bossRobotPrefab, pos, Quaternion.identity, MapCreater.instance.componentLayer).GetComponent<BossRobot>();
        robot.isInComponentArea = true;
        TempObjPool.instance.AddTempObj(robot.gameObject);
        TempObjPool.instance.AddTempObj(helper.gameObject);
        helper.robotType = Boss_RobotFactory.RobotType.BossRobot;

        LineRenderer[] renders = robot.GetComponentsInChildren<LineRenderer>();
        foreach (LineRenderer lr in renders)
        {
            lr.enabled = false;
        }
        robot.facingDirection = Direction.Down;

        ///设置helper
        helper.SetIn(robot);
        Vector3 targetPos = current.transform.position + Vector3.down * 0.64f * 2 + Vector3.left * 0.64f * 4;
        helper.DoStartThrow(targetPos);
    }
    public override void OnSwitchOff()
    {
        if (!isSwitchOn)
        {
            return;
        }
        base.OnSwitchOff();
        StartWorking = false;
    }

    void FixedUpdate()
    {
        if (CheckCanUpdate())
        {
            // With ActiveInterval 10 and warningTime 1, the warning fires on the first step past
            // 10 s and the spawn on the first step at or after 11 s, after which the timer
            // restarts at 0.
            timer += Time.fixedDeltaTime;
            if (timer > ActiveInterval)
            {
                if (timer < ActiveInterval + warningTime)
                {
                    if (!warningFlag)
                    {
                        ///创建警报
                        warningFlag = true;
                        // Integer Random.Range excludes its upper bound, so only types 0–3 are
                        // picked and never BossRobot.
                        m_NextRobotType = (Boss_RobotFactory.RobotType)(short)(UnityEngine.Random.Range(0, 4));
                        animator.SetFloat("Type", (short)m_NextRobotType);
                        animator.SetTrigger("Spawn");
                        Messenger.Broadcast<Boss_RobotFactory.RobotType>("StoryMode_RobotFactoryPreSpawn", m_NextRobotType);
                        AudioManager.instance.Play2DSE(SE.makerobot);
                    }

                }
                else
                {
                    ///创建机器人
                    warningFlag = false;
                    timer = 0f;
                    // Reuses the type chosen during the warning, so factories build the robot they
                    // announced.
                    Messenger.Broadcast<Boss_RobotFactory.RobotType>("StoryMode_RobotFactorySpawn", m_NextRobotType);
                }
            }
        }
    }
}
