using System;

/// <summary>
/// 代表一个枚举只用在休闲模式下
/// </summary>
public class CasualModeOnlyAttribute: Attribute
{

}

/// <summary>
/// 随机权重
/// </summary>
public class RandomWeightAttribute: Attribute
{
    public int weight { get; set; }

    public RandomWeightAttribute(int weight)
    {
        this.weight = weight;
    }
}
