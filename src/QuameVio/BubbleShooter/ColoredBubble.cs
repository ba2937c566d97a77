using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A plain bubble of one colour: setting its colour shows the art for it, and the colour is
    /// saved with its cell.
    /// </summary>
    public class ColoredBubble : BaseBubble
    {
        /// <summary>Art of this bubble's colour, placed under artPlacement.</summary>
        public GameObject artPrefab;

        public override BubbleColorMask bubbleColorMask
        {
            get { return base.bubbleColorMask; }
            set
            {
                base.bubbleColorMask = value;
                SetArt(artPrefab, artPlacement);
            }
        }

        protected override Dictionary<string, string> KeyAndPropertyNameMapping()
        {
            var mapping = base.KeyAndPropertyNameMapping();
            mapping.Add("colorMask", PropertyHelper<ColoredBubble>.GetProperty(x => x.bubbleColorMask).Name);
            return mapping;
        }
    }
}
