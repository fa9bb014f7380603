/*
 * Defines character skills on top of SkillBase. Each skill sets its cooldown and duration in Awake
 * and acts in its OnStart and OnComplete overrides. The Accel skills multiply the target's basic
 * run speed rate on start and divide it back on completion. The Detector spawns a drone tied to
 * the player, flies it in a fixed direction while the skill lasts, and ties it back on completion.
 * When the player is local, the Detector also sends the start over the network so that other
 * copies run it.
 */
using UnityEngine;

#region Skill
//加速
public class Skill_Accel_I : SkillBase
{
    readonly float RATE = 1.5f;
    public Skill_Accel_I()
    {

    }

    // Use this for initialization
    void Awake()
    {
        skillName = "驭风";
        coolDown = 10;
        duration = 1;
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The rate is multiplied rather than set, so it combines with other changes. A rate of 1.0
        // becomes 1.5 here and returns to 1.0 when OnComplete divides.
        targetPlayer.basicRunSpeedRate *= RATE;
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        targetPlayer.basicRunSpeedRate /= RATE;
    }
}
public class Skill_Accel_II : SkillBase
{
    readonly float RATE = 1.6f;

    public Skill_Accel_II()
    {

    }

    // Use this for initialization
    void Awake()
    {
        coolDown = 10;
        duration = 2;
    }

    protected override void OnStart()
    {
        base.OnStart();
        targetPlayer.basicRunSpeedRate *= RATE;
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        targetPlayer.basicRunSpeedRate /= RATE;
    }
}
public class Skill_Accel_III : SkillBase
{
    readonly float RATE = 2;

    public Skill_Accel_III()
    {

    }

    void Awake()
    {
        coolDown = 10;
        duration = 2;
    }

    protected override void OnStart()
    {
        base.OnStart();
        targetPlayer.basicRunSpeedRate *= 2f;
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        targetPlayer.basicRunSpeedRate /= 2f;
    }
}

//探测机
public class Skill_Detector : SkillBase
{
    private Aerocraft m_Aerocraft; //探测机
    private Vector3 m_InitDir;

    public float moveSpeed = 4.8f;

    public Skill_Detector()
    {   
        
    }

    private void Awake()
    {
        skillName = "探测器";
        coolDown = 5;
        // The skill lasts as long as the drone takes to fly 2.56 at moveSpeed: 2.56 / 4.8 ≈ 0.53
        // s.
        duration = 2.56f / moveSpeed;
        SESkill = SE.drone;//设置音效
        m_Aerocraft = Instantiate(PrefabRepertory.instance.aerocraft).GetComponent<Aerocraft>();
        m_Aerocraft.name = "Aerocraft";
        m_Aerocraft.SetIn(targetPlayer);
        Reset();
    }

    private void Reset()
    {
        m_Aerocraft.transform.localPosition = Aerocraft.IDLE_POSITION + (Vector2)targetPlayer.transform.position;//无人机的初始位置
        m_Aerocraft.transform.localRotation = Quaternion.identity;//对准右方，不具有旋转
        m_Aerocraft.Collider.enabled = false;
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The drone moves onto the player's centre and its joint is disabled so it can fly free.
        // The flight direction is the player's up vector at this moment and does not follow later
        // turns.
        m_Aerocraft.transform.localPosition = (Vector2)targetPlayer.transform.position;//跟玩家中心对齐
        SetJointActive(false);
        m_InitDir = targetPlayer.transform.up;
        
        m_Aerocraft.Collider.enabled = true;//启动碰撞器

        //同步调用技能
        if (targetPlayer.isLocalPlayer)
        {
            if (targetPlayer.isServer)
                targetPlayer.RpcUseDetectorSkill();
            else
                targetPlayer.CmdUseDetectorSkill();
        }
    }

    private void FixedUpdate()
    {
        m_Aerocraft.transform.localRotation = targetPlayer.transform.localRotation;
        // Only the rotation follows the player each step. The position advances along the fixed
        // start direction while isLasted is true.
        if(isLasted)
            m_Aerocraft.transform.localPosition += m_InitDir * Time.fixedDeltaTime * moveSpeed;
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        m_Aerocraft.transform.localScale = Vector3.one;
        SetJointActive(true);
        m_Aerocraft.Collider.enabled = false;
    }

    private void SetJointActive(bool active)
    {   
        m_Aerocraft.Joint.enabled = active;
    }

    private void OnDestroy()
    {
        if (m_Aerocraft != null)
            Destroy(m_Aerocraft.gameObject);
    }

    /// <summary>
    /// Runs for remote copies of the player. The local player already started the skill before
    /// sending it, so it is skipped here.
    /// </summary>
    public void RpcStart()
    {
        //不应该执行本地玩家节点
        if (targetPlayer.isLocalPlayer)
            return;
        StartSkill();
    }
}
#endregion
