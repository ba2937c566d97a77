using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>Kinds of player input that the game can hold off while something else plays.</summary>
    public static class InputLocker
    {
        public enum Inputs
        {
            SHOOT,
            SWAP,
            BOOST
        }

        public static readonly HashSet<Inputs> locked = new HashSet<Inputs>();

        public static bool IsLocked(Inputs input)
        {
            return locked.Contains(input);
        }
    }
}
