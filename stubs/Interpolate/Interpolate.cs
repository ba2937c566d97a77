// Stand-in for the Interpolate easing helpers: each function moves from start by distance as
// elapsedTime runs from 0 to duration, and holds at start + distance once the time is up.
public static class Interpolate
{
    private static float Progress(float elapsedTime, float duration)
    {
        if (duration <= 0f || elapsedTime >= duration)
            return 1f;
        return elapsedTime <= 0f ? 0f : elapsedTime / duration;
    }

    public static float Linear(float start, float distance, float elapsedTime, float duration)
    {
        return start + distance * Progress(elapsedTime, duration);
    }

    public static float EaseInCubic(float start, float distance, float elapsedTime, float duration)
    {
        float t = Progress(elapsedTime, duration);
        return start + distance * t * t * t;
    }

    public static float EaseOutCubic(float start, float distance, float elapsedTime, float duration)
    {
        float t = Progress(elapsedTime, duration) - 1f;
        return start + distance * (t * t * t + 1f);
    }
}
