// Stand-in for the Swrve SDK's log: writes to the engine stand-in's console.
public static class SwrveLog
{
    public static void LogWarning(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }
}
