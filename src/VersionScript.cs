/// <summary>The version of this build.</summary>
public static class VersionScript
{
    public static string GetVersion()
    {
        return UnityEngine.Application.version;
    }
}
