namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Told by BoardOnScreenDetector when it crosses the top or bottom edge of the screen.
    /// </summary>
    public interface IHandleOnOffScreen
    {
        void HandleOnScreenEnter();

        void HandleOnScreenExit();
    }
}
