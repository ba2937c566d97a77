/// <summary>
/// Log of the Sony service code; hands each line on to LogIt.
/// </summary>
public static class SonyLog
{
    public static void Log(object source, string message)
    {
        global::LogIt.Log(source, message);
    }

    public static void Warning(object source, string message)
    {
        global::LogIt.Warn(source, message);
    }

    public static void Error(object source, string message)
    {
        global::LogIt.Error(source, message);
    }
}
