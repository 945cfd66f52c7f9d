// Stand-in for the Telerik element framework's RadItemCollection and ItemChangedDelegate: the item lists of tab strips,
// drop-down buttons and menus; only the members the docking files call.
using System.Collections;
using System.Collections.Generic;

namespace Telerik.WinControls
{
    public delegate void ItemChangedDelegate(RadItemCollection changed, RadItem target, ItemsChangeOperation operation);

    public class RadItemCollection : IEnumerable
    {
        private List<RadItem> items = new List<RadItem>();
        private RadElement owner;

        public RadItemCollection()
        {
        }

        // Items of a collection with an owner are also the owner's children.
        internal RadItemCollection(RadElement owner)
        {
            this.owner = owner;
        }

        public event ItemChangedDelegate ItemsChanged;

        public int Count
        {
            get { return this.items.Count; }
        }

        public RadItem this[int index]
        {
            get { return this.items[index]; }
        }

        public void Add(RadItem item)
        {
            this.Insert(this.items.Count, item);
        }

        public void Insert(int index, RadItem item)
        {
            this.items.Insert(index, item);
            if (this.owner != null)
            {
                this.owner.Children.Add(item);
            }
            this.OnItemsChanged(item, ItemsChangeOperation.Inserted);
        }

        public void Remove(RadItem item)
        {
            int index = this.items.IndexOf(item);
            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            RadItem item = this.items[index];
            this.items.RemoveAt(index);
            if (this.owner != null)
            {
                this.owner.Children.Remove(item);
            }
            this.OnItemsChanged(item, ItemsChangeOperation.Removed);
        }

        public void Clear()
        {
            foreach (RadItem item in this.items)
            {
                if (this.owner != null)
                {
                    this.owner.Children.Remove(item);
                }
            }
            this.items.Clear();
            this.OnItemsChanged(null, ItemsChangeOperation.Cleared);
        }

        public IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        internal bool Contains(RadItem item)
        {
            return this.items.Contains(item);
        }

        private void OnItemsChanged(RadItem item, ItemsChangeOperation operation)
        {
            if (this.ItemsChanged != null)
            {
                this.ItemsChanged(this, item, operation);
            }
        }
    }
}
