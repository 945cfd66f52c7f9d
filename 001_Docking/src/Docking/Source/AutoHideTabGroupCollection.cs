using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The auto-hide tab groups of one AutoHideTabStrip.
    /// </summary>
    public sealed class AutoHideTabGroupCollection : IList<AutoHideTabGroup>
    {
        private AutoHideTabGroupHandler itemAdded;
        private AutoHideTabGroupHandler itemRemoved;

        private List<AutoHideTabGroup> items;
        private AutoHideTabStrip tabStrip;

        public event AutoHideTabGroupHandler ItemAdded
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.itemAdded += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.itemAdded -= value; }
        }

        public event AutoHideTabGroupHandler ItemRemoved
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.itemRemoved += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.itemRemoved -= value; }
        }

        public AutoHideTabGroupCollection(AutoHideTabStrip tabStrip)
        {
            this.items = new List<AutoHideTabGroup>();
            this.tabStrip = tabStrip;
        }

        public AutoHideTabStrip TabStrip
        {
            get { return this.tabStrip; }
        }

        #region IList Members
        public int IndexOf(AutoHideTabGroup item)
        {
            return this.items.IndexOf(item);
        }

        public void Insert(int index, AutoHideTabGroup item)
        {
            this.items.Insert(index, item);
            this.OnItemAdded(item);
        }

        public void RemoveAt(int index)
        {
            AutoHideTabGroup group = this.items[index];
            this.items.RemoveAt(index);
            this.OnItemRemoved(group);
        }

        public AutoHideTabGroup this[int index]
        {
            get { return this.items[index]; }
            set { this.items[index] = value; }
        }

        public void Clear()
        {
            while (this.items.Count > 0)
            {
                this.RemoveAt(0);
            }
        }

        public bool Contains(AutoHideTabGroup item)
        {
            return this.items.Contains(item);
        }

        public void CopyTo(AutoHideTabGroup[] array, int arrayIndex)
        {
            this.items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(AutoHideTabGroup item)
        {
            bool retVal = this.items.Remove(item);

            if (retVal)
            {
                this.OnItemRemoved(item);
            }

            return retVal;
        }

        public IEnumerator<AutoHideTabGroup> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
        #endregion

        public void Add(AutoHideTabGroup item)
        {
            this.items.Add(item);
            this.OnItemAdded(item);
        }

        private void OnItemAdded(AutoHideTabGroup item)
        {
            if (this.itemAdded != null)
            {
                this.itemAdded(this, new AutoHideTabGroupEventArgs(item));
            }
        }

        private void OnItemRemoved(AutoHideTabGroup item)
        {
            if (this.itemRemoved != null)
            {
                this.itemRemoved(this, new AutoHideTabGroupEventArgs(item));
            }
        }
    }
}
