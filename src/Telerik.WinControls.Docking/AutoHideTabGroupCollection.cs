/*
 * Keeps an ordered list of the auto-hide groups that belong to one tab strip and raises ItemAdded
 * or ItemRemoved for each group added or removed. The strip handles these events to mirror the
 * groups into tab items. Clear removes groups from the front one at a time, so each group raises
 * its own ItemRemoved.
 */
using System.Collections.Generic;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The auto-hide tab groups of one AutoHideTabStrip.
    /// </summary>
    public sealed class AutoHideTabGroupCollection : IEnumerable<AutoHideTabGroup>
    {
        private List<AutoHideTabGroup> items;
        private AutoHideTabStrip tabStrip;

        public event AutoHideTabGroupHandler ItemAdded;

        public event AutoHideTabGroupHandler ItemRemoved;

        public AutoHideTabGroupCollection(AutoHideTabStrip tabStrip)
        {
            this.items = new List<AutoHideTabGroup>();
            this.tabStrip = tabStrip;
        }

        public AutoHideTabStrip TabStrip
        {
            get { return this.tabStrip; }
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public AutoHideTabGroup this[int index]
        {
            get { return this.items[index]; }
        }

        public void Add(AutoHideTabGroup item)
        {
            this.items.Add(item);
            if (this.ItemAdded != null)
            {
                this.ItemAdded(this, new AutoHideTabGroupEventArgs(item));
            }
        }

        public void RemoveAt(int index)
        {
            // The group is read before it is removed so that the event can report it.
            AutoHideTabGroup group = this.items[index];
            this.items.RemoveAt(index);
            if (this.ItemRemoved != null)
            {
                this.ItemRemoved(this, new AutoHideTabGroupEventArgs(group));
            }
        }

        public void Clear()
        {
            // For example, with three groups RemoveAt(0) runs three times and raises three
            // ItemRemoved events in the original order.
            while (this.items.Count > 0)
            {
                this.RemoveAt(0);
            }
        }

        public IEnumerator<AutoHideTabGroup> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}
