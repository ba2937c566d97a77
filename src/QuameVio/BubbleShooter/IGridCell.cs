namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Something that stands in one cell of the hex grid.
    /// </summary>
    public interface IGridCell
    {
        VectorHex Position { get; }
    }
}
