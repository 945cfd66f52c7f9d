/*
 * Turns auto-hide groups into tab items on a RadTabStrip docked to one side. It listens to its
 * group collection and, for each group, to that group's tab collection. Every AutoHideTab added
 * produces a TabItem whose Tag is that tab, and removal finds items by that Tag. Visibility is
 * recomputed from the item count after every change, so an empty strip is hidden.
 */
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The strip along one side of a DockingManager that shows a tab for every auto-hidden window docked to that side.
    /// It keeps one TabItem per AutoHideTab of its groups (Tag = the AutoHideTab) and is visible only while it has tabs.
    /// </summary>
    public class AutoHideTabStrip : RadTabStrip
    {
        /// <summary>
        /// Fixed thickness of the strip in pixels; both dimensions are set, and docking stretches
        /// the other dimension.
        /// </summary>
        private const int STRIP_SIZE = 25;
        private AutoHideTabGroupCollection tabGroups;

        public AutoHideTabStrip(DockStyle dock)
        {
            this.tabGroups = new AutoHideTabGroupCollection(this);
            this.tabGroups.ItemAdded += new AutoHideTabGroupHandler(tabGroups_ItemAdded);
            this.tabGroups.ItemRemoved += new AutoHideTabGroupHandler(tabGroups_ItemRemoved);

            this.Dock = dock;
            this.Size = new Size(STRIP_SIZE, STRIP_SIZE);
            // Starts hidden because it has no tabs yet.
            this.Visible = false;

            switch (dock)
            {
                case DockStyle.Left:
                    this.TabStripElement.TabsPosition = TabPositions.Left;
                    break;
                case DockStyle.Right:
                    this.TabStripElement.TabsPosition = TabPositions.Right;
                    break;
                case DockStyle.Top:
                    this.TabStripElement.TabsPosition = TabPositions.Top;
                    break;
                // DockStyle.Bottom and any other value that is not Left, Right or Top put the tabs
                // at the bottom.
                default:
                    this.TabStripElement.TabsPosition = TabPositions.Bottom;
                    break;
            }
        }

        public AutoHideTabGroupCollection TabGroups
        {
            get { return this.tabGroups; }
        }

        /// <summary>
        /// Tells whether a point in the parent's client coordinates is over the strip.
        /// </summary>
        public bool HitTest(Point pointInParentClientCoords)
        {
            // A hidden strip never reports a hit; Bounds is in the parent's client coordinates,
            // the same system as the argument.
            return this.Visible && this.Bounds.Contains(pointInParentClientCoords);
        }

        private void tabGroups_ItemAdded(object sender, AutoHideTabGroupEventArgs e)
        {
            e.Item.Tabs.ItemAdded += new AutoHideTabCollection.AutoHideTabHandler(Tabs_ItemAdded);
            e.Item.Tabs.ItemRemoved += new AutoHideTabCollection.AutoHideTabHandler(Tabs_ItemRemoved);

            // Tabs already in the group when it is added get tab items as well.
            foreach (AutoHideTab tab in e.Item.Tabs)
            {
                this.AddTabItem(e.Item, tab);
            }
        }

        private void tabGroups_ItemRemoved(object sender, AutoHideTabGroupEventArgs e)
        {
            e.Item.Tabs.ItemAdded -= new AutoHideTabCollection.AutoHideTabHandler(Tabs_ItemAdded);
            e.Item.Tabs.ItemRemoved -= new AutoHideTabCollection.AutoHideTabHandler(Tabs_ItemRemoved);

            foreach (AutoHideTab tab in e.Item.Tabs)
            {
                this.RemoveTabItem(tab);
            }
        }

        private void Tabs_ItemAdded(object sender, AutoHideTabEventArgs e)
        {
            // The sender is a tab collection, and its group is found by reference so that the new
            // tab records its owner. When no group matches, no item is added.
            foreach (AutoHideTabGroup group in this.tabGroups)
            {
                if (group.Tabs == sender)
                {
                    this.AddTabItem(group, e.Item);
                }
            }
        }

        private void Tabs_ItemRemoved(object sender, AutoHideTabEventArgs e)
        {
            this.RemoveTabItem(e.Item);
        }

        private void AddTabItem(AutoHideTabGroup group, AutoHideTab tab)
        {
            // Sets the tab's back reference to the group that now holds it.
            tab.AutoHideTabGroup = group;

            TabItem item = new TabItem();
            item.Text = tab.Content.Text;
            item.Tag = tab;
            this.Items.Add(item);
            this.Visible = this.Items.Count > 0;
        }

        private void RemoveTabItem(AutoHideTab tab)
        {
            // Walks backwards so that RemoveAt never shifts items not yet visited, and removes
            // every item tagged with the tab, not only the first.
            for (int i = this.Items.Count - 1; i >= 0; i--)
            {
                if (this.Items[i].Tag == tab)
                {
                    this.Items.RemoveAt(i);
                }
            }
            this.Visible = this.Items.Count > 0;
        }
    }
}
