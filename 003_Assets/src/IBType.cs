/// <summary>
/// Two IBType variants, with or without a subtitle; WithSubTitle is the default.
/// </summary>
public enum IBType
{
    WithSubTitle,
    WithoutSubTitle,
}
