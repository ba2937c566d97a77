using System;

/// <summary>
/// Raises an event through its delegate field: nothing happens when no one listens.
/// </summary>
public static class ActionExtensions
{
    public static void Dispatch(this Action action)
    {
        if (action != null)
            action();
    }

    public static void Dispatch<T>(this Action<T> action, T arg)
    {
        if (action != null)
            action(arg);
    }

    public static void Dispatch<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
            action(arg1, arg2);
    }
}
