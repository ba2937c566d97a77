using System;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A bubble's colour as a bit mask, so a set of colours fits in one value; colorless is none.
    /// </summary>
    [Flags]
    public enum BubbleColorMask
    {
        colorless = 0,
        red = 1 << 0,
        blue = 1 << 1,
        green = 1 << 2,
        yellow = 1 << 3,
        purple = 1 << 4,
        orange = 1 << 5
    }

    public static class BubbleColorMaskExtensions
    {
        public static IEnumerable<BubbleColorMask> GetValues()
        {
            return (BubbleColorMask[])Enum.GetValues(typeof(BubbleColorMask));
        }
    }
}
