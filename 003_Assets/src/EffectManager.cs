/// <summary>
/// 特效管理：从特效池中按名称取出特效
/// </summary>
public class EffectManager
{
    /// <summary>
    /// One shared instance, created when the type is first used.
    /// </summary>
    public static EffectManager instance { get; } = new EffectManager();

    /// <summary>
    /// 取出一个特效
    /// </summary>
    /// <param name="effectName">特效预制体名称</param>
    /// <param name="birthNow">是否立即Birth，否则先隐藏，由调用者Birth</param>
    public EffectBase CreateEffect(string effectName, bool birthNow = true)
    {
        // Spawns by prefab name from the effect pool and takes its EffectBase, so the prefab must
        // carry one.
        EffectBase effect = PoolRepertory.effectPool.Spawn(effectName).GetComponent<EffectBase>();
        if (birthNow)
        {
            effect.Birth();
        }
        else
        {
            // The effect stays hidden until the caller calls Birth, which activates it and starts
            // its timer.
            effect.gameObject.SetActive(false);
        }
        return effect;
    }
}
