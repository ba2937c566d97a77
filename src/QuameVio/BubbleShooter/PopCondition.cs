namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// What popped a bubble.
    /// </summary>
    public enum PopCondition
    {
        Unknown
    }
}
