/// <summary>
/// Publish mode named in the config file; the version flag shows beside the version code.
/// </summary>
public enum PublishMode
{
    [VersionFlag("Release")]
    Release,
    [VersionFlag("Test")]
    Test,
}
