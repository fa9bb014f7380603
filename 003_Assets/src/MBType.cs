/// <summary>
/// Two MBType kinds, Hint and Confirm; Hint is the default value zero.
/// </summary>
public enum MBType
{
    Hint,
    Confirm,
}
