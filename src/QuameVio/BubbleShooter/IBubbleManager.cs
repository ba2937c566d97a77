namespace QuameVio.BubbleShooter
{
    /// <summary>Marks a component that handles one kind of bubble or booster for the BubbleShooter.</summary>
    public interface IBubbleManager
    {
    }
}
