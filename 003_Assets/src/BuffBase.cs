/// <summary>
/// 增益/减益效果基类。由 BuffManager 创建并每帧计时：lastTimer 从 lastTime 倒数到0时移除
/// </summary>
public class BuffBase
{
    /// <summary>
    /// 持续时间
    /// </summary>
    public float lastTime = 1f;
    /// <summary>
    /// 剩余时间
    /// </summary>
    public float lastTimer;
    public string m_BuffName = string.Empty;
    public BuffEffect buffEffect = BuffEffect.Normal;
    public PlayerAction playerAction;

    /// <summary>
    /// 创建后、加入 BuffManager 前调用
    /// </summary>
    public virtual void Awake()
    {
    }

    public virtual void OnAdd()
    {
        lastTimer = lastTime;
    }

    /// <summary>
    /// 施加效果，由添加者设置好参数后调用
    /// </summary>
    public virtual void OnDoEffect()
    {
    }

    /// <summary>
    /// 持续期间每帧调用
    /// </summary>
    public virtual void OnLast()
    {
    }

    /// <summary>
    /// 时间到或被移除时调用，撤销效果
    /// </summary>
    public virtual void OnRemove()
    {
    }
}
