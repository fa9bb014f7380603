/// <summary>
/// A character's skill; "Skill_" + the name is the skill's class, and None has no class.
/// </summary>
public enum SkillEnum
{
    None,
    Accel_I,
    Accel_II,
    Accel_III,
    Shield_I,
    Shield_II,
    Shield_III,
    Small,
    Detector,
}
