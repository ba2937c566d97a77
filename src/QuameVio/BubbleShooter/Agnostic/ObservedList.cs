using System.Collections.ObjectModel;

namespace QuameVio.BubbleShooter.Agnostic
{
    /// <summary>
    /// A list of the level data's entries.
    /// </summary>
    public class ObservedList<T> : Collection<T>
    {
    }
}
