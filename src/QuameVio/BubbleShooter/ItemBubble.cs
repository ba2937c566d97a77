using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The bubble (type 2) that holds a collectable item.
    /// </summary>
    public class ItemBubble
    {
        /// <summary>
        /// The item a bubble's data names, or null when it names none.
        /// </summary>
        public static string GetItemId(Dictionary<string, object> bubbleData)
        {
            object item;
            if (bubbleData == null || !bubbleData.TryGetValue("item", out item))
                return null;
            return item as string;
        }
    }
}
