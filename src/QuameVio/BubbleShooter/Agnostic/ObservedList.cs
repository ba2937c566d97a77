using System;
using System.Collections.ObjectModel;

namespace QuameVio.BubbleShooter.Agnostic
{
    /// <summary>
    /// A list that tells its listeners whenever an entry is added, set, removed or cleared.
    /// </summary>
    public class ObservedList<T> : Collection<T>
    {
        public event Action ListChangedEvent;

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); ListChangedEvent?.Invoke(); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); ListChangedEvent?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); ListChangedEvent?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); ListChangedEvent?.Invoke(); }
    }
}
