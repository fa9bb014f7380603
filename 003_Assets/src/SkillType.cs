/// <summary>
/// Kind of a skill; Active is zero, the default of a skill that sets none.
/// </summary>
public enum SkillType
{
    Active = 0,
    Passive,
    SecondSkill,
}
