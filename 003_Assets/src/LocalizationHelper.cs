
/// <summary>
/// Empty class with no members, so it holds no state or behavior.
/// </summary>
public class LocalizationHelper
{
}
