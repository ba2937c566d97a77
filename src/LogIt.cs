using UnityEngine;

/// <summary>
/// The game's log: each line names its source (a type, or the text given) and goes to the engine's
/// console. Garth and Tom are the developers' own debug channels.
/// </summary>
public static class LogIt
{
    public static void Log(object source, string message)
    {
        Debug.Log(Format(source, message));
    }

    public static void Warn(object source, string message = null)
    {
        Debug.LogWarning(Format(source, message));
    }

    public static void Error(object source, string message)
    {
        Debug.LogError(Format(source, message));
    }

    public static void Garth(object source, string message)
    {
        Debug.Log("[Garth] " + Format(source, message));
    }

    public static void Tom(object source, string message)
    {
        Debug.Log("[Tom] " + Format(source, message));
    }

    private static string Format(object source, string message)
    {
        if (message == null)
            return source == null ? "" : source.ToString();
        string name = source == null ? "" : source as string ?? source.GetType().Name;
        return "[" + name + "] " + message;
    }
}
