using System.Collections.Generic;

namespace PlayerDataLib.Defs
{
    /// <summary>
    /// Counts of owned items by kind; a kind never added counts as zero.
    /// </summary>
    public class Inventory<T>
    {
        public Dictionary<T, int> items = new Dictionary<T, int>();

        public int GetQuantity(T item)
        {
            int quantity;
            return items.TryGetValue(item, out quantity) ? quantity : 0;
        }

        public void Add(T item, int quantity)
        {
            items[item] = GetQuantity(item) + quantity;
        }
    }
}
