/*
 * Holds the tabs of one AutoHideTabGroup as a list and raises ItemAdded or ItemRemoved for each
 * change through Add, Insert, RemoveAt, Clear or Remove. Removal also deletes the group's TabStrip
 * items whose Tag is the removed tab and hides the strip once it has no items. Add and Insert
 * create no strip items; they only set the strip's visibility from its current item count. The
 * indexer setter replaces a tab without events or strip changes.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls;
using System.Runtime.CompilerServices;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    public sealed class AutoHideTabCollection : IList<AutoHideTab>
    {
        private AutoHideTabHandler itemAdded;
        private AutoHideTabHandler itemRemoved;

        private List<AutoHideTab> items;
        private AutoHideTabGroup tabGroup;

        public event AutoHideTabHandler ItemAdded
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.itemAdded += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.itemAdded -= value; }
        }

        public event AutoHideTabHandler ItemRemoved
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.itemRemoved += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.itemRemoved -= value; }
        }

        public AutoHideTabCollection(AutoHideTabGroup tabGroup)
        {
            items = new List<AutoHideTab>();
            this.tabGroup = tabGroup;
        }

        #region IList Members
        public int IndexOf(AutoHideTab item)
        {
            return this.items.IndexOf(item);
        }

        public void Insert(int index, AutoHideTab item)
        {
            this.items.Insert(index, item);

            // Visibility follows the strip's own items, not this list. A tab just added has no
            // strip item created here.
            if (this.tabGroup.TabStrip != null)
            {
                this.tabGroup.TabStrip.Visible = this.tabGroup.TabStrip.Items.Count > 0;
            }

            if (this.itemAdded != null)
            {
                this.itemAdded(this, new AutoHideTabEventArgs(item));
            }

        }

        public void RemoveAt(int index)
        {
            // The tab is captured before removal so the event can report it. RemoveAt throws for
            // an index out of range before anything changes.
            AutoHideTab tab = this.items[index];

            RemoveTabStripItem(this.items[index]);
            this.items.RemoveAt(index);

            if (this.itemRemoved != null)
            {
                this.itemRemoved(this, new AutoHideTabEventArgs(tab));
            }
        }

        public AutoHideTab this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
            }
        }

        /// <summary>
        /// Tabs are removed from the front one at a time, so each gets strip cleanup and its own
        /// ItemRemoved event, in list order.
        /// </summary>
        public void Clear() {
            while (this.items.Count > 0) {
                AutoHideTab tab = this.items[0];
                this.RemoveTabStripItem(this.items[0]);
                this.items.RemoveAt(0);
                if (this.itemRemoved != null) {
                    this.itemRemoved(this, new AutoHideTabEventArgs(tab));
                }
            }            
        }

        public bool Contains(AutoHideTab item)
        {
            return items.Contains(item);
        }

        public void CopyTo(AutoHideTab[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// This explicit implementation is reachable only through ICollection&lt;AutoHideTab&gt;.
        /// An absent tab returns false with no strip change and no event.
        /// </summary>
        bool ICollection<AutoHideTab>.Remove(AutoHideTab item)
        {
            bool retVal = this.items.Remove(item);

            if (retVal)
            {
                this.RemoveTabStripItem(item);
            }

            if (retVal && this.itemRemoved != null)
            {
                this.itemRemoved(this, new AutoHideTabEventArgs(item));
            }

            return retVal;
        }

        public IEnumerator<AutoHideTab> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Behaves like Insert at the end: the strip visibility is refreshed before ItemAdded is
        /// raised.
        /// </summary>
        public void Add(AutoHideTab item)
        {
            this.items.Add(item);

            if (this.tabGroup.TabStrip != null)
            {
                this.tabGroup.TabStrip.Visible = this.tabGroup.TabStrip.Items.Count > 0;
            }

            if (this.itemAdded != null)
            {
                this.itemAdded(this, new AutoHideTabEventArgs(item));
            }
        }

        /// <summary>
        /// With no TabStrip this does nothing. Matching items are gathered first, then removed, so
        /// that removing while walking the strip's items does not skip any.
        /// </summary>
        private void RemoveTabStripItem(AutoHideTab item)
        {
            if (this.tabGroup.TabStrip == null)
            {
                return;
            }

            List<TabItem> itemsForRemove = new List<TabItem>();

            for (int i = 0; i < this.tabGroup.TabStrip.Items.Count; i++)
            {
                if (((TabItem)this.tabGroup.TabStrip.Items[i]).Tag == item)
                {
                    itemsForRemove.Add((TabItem)this.tabGroup.TabStrip.Items[i]);
                }
            }

            foreach (TabItem tabItem in itemsForRemove)
            {
                this.tabGroup.TabStrip.Items.Remove(tabItem);
            }

            this.tabGroup.TabStrip.Visible = this.tabGroup.TabStrip.Items.Count > 0;
        }
        public delegate void AutoHideTabHandler(object sender, AutoHideTabEventArgs e);
    }
}
