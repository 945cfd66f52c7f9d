/*
 * Builds the quick-navigator panel as a vertical stack with a description element above a list
 * element. The list keeps its own RadItemCollection and rebuilds its child elements from it on
 * every change. It tracks one selected RadListViewItem, and selecting an item, whether by click or
 * through SelectedIndex or SelectedItem, raises ItemSelected. The outer control handles
 * ItemSelected by copying the item's text into the description's title, and a click also raises
 * ItemClicked after the selection has changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking.Assistance
{
    /// <summary>
    /// The content of the quick navigator: the title and description of the selected window above the list of windows.
    /// </summary>
    public class RadDockableSelector : RadControl
    {
        private DockableSelectorListElement list;
        private DockableSelectorDescriptionElement description;

        public DockableSelectorListElement List
        {
            get { return this.list; }
        }

        public DockableSelectorDescriptionElement Description
        {
            get { return this.description; }
        }

        /// <summary>
        /// Stacks the description over the list, with the panel sized to the available space.
        /// </summary>
        protected override void CreateChildItems(RadElement parent)
        {
            StripLayoutPanel panel = new StripLayoutPanel();
            panel.Orientation = Orientation.Vertical;
            panel.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.description = new DockableSelectorDescriptionElement();
            this.list = new DockableSelectorListElement();
            // Subscribed before any item exists, so every later selection updates the title.
            this.list.ItemSelected += new RadListViewEventHandler(list_ItemSelected);
            panel.Children.Add(this.description);
            panel.Children.Add(this.list);
            parent.Children.Add(panel);
        }

        /// <summary>
        /// Only the title follows the selection; Description is left for the caller to set.
        /// </summary>
        private void list_ItemSelected(object sender, RadListViewItem item)
        {
            this.description.Title = item.Text;
        }
    }

    /// <summary>
    /// The list of the quick navigator: one RadListViewItem per window, one of them selected.
    /// </summary>
    public class DockableSelectorListElement : StripLayoutPanel
    {
        /// <summary>
        /// The entries of the list, kept in their own collection; items_ItemsChanged rebuilds
        /// Children from it.
        /// </summary>
        private RadItemCollection items = new RadItemCollection();
        private RadListViewItem selectedItem;

        public DockableSelectorListElement()
        {
            this.items.ItemsChanged += new ItemChangedDelegate(items_ItemsChanged);
        }

        public event RadListViewEventHandler ItemClicked;

        public event RadListViewEventHandler ItemSelected;

        public RadItemCollection Items
        {
            get { return this.items; }
        }

        public RadItem SelectedItem
        {
            get { return this.selectedItem; }
            set
            {
                // The previous item is deselected first, so that at most one item is marked as
                // selected.
                if (this.selectedItem != null)
                {
                    this.selectedItem.Selected = false;
                }

                // value must be a RadListViewItem, because the cast accepts no other RadItem type.
                this.selectedItem = (RadListViewItem)value;
                this.selectedItem.Selected = true;
                // ItemSelected is raised even when the same item is selected again.
                if (this.ItemSelected != null)
                {
                    this.ItemSelected(this, this.selectedItem);
                }
            }
        }

        public int SelectedIndex
        {
            get
            {
                // Searches by reference and returns -1 when nothing is selected or when the
                // selected item is no longer in Items. For example, with three items and the
                // second one selected, the result is 1.
                for (int i = 0; i < this.items.Count; i++)
                {
                    if (this.items[i] == this.selectedItem)
                    {
                        return i;
                    }
                }

                return -1;
            }
            // The index must lie between 0 and Count - 1 for the collection's indexer.
            set { this.SelectedItem = this.items[value]; }
        }

        protected override void InitializeFields()
        {
            base.InitializeFields();
            this.Orientation = Orientation.Vertical;
            this.ForceElementsWidth = true;
            this.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
        }

        private void items_ItemsChanged(RadItemCollection changed, RadItem target, ItemsChangeOperation operation)
        {
            // Drops the selection when the selected item has left Items, so SelectedItem never
            // points at an item that is not in the list.
            if (this.SelectedIndex < 0)
            {
                this.selectedItem = null;
            }

            // Children is rebuilt in full from Items on every change, so the order on screen
            // always matches the order of the collection.
            this.Children.Clear();
            foreach (RadItem item in this.items)
            {
                // Removing the handler before adding it keeps exactly one Click handler per item
                // across repeated rebuilds; removing a handler that was never added does nothing.
                item.Click -= new EventHandler(item_Click);
                item.Click += new EventHandler(item_Click);
                this.Children.Add(item);
            }
        }

        private void item_Click(object sender, EventArgs e)
        {
            // The selection changes before ItemClicked is raised, so its handlers see the clicked
            // item as SelectedItem.
            this.SelectedItem = (RadItem)sender;
            if (this.ItemClicked != null)
            {
                this.ItemClicked(this, (RadListViewItem)sender);
            }
        }
    }

    /// <summary>
    /// The title and description of the window selected in the quick navigator.
    /// </summary>
    public class DockableSelectorDescriptionElement : StripLayoutPanel
    {
        private TextPrimitive title;
        private TextPrimitive description;

        public string Title
        {
            get { return this.title.Text; }
            set { this.title.Text = value; }
        }

        public string Description
        {
            get { return this.description.Text; }
            set { this.description.Text = value; }
        }

        protected override void InitializeFields()
        {
            base.InitializeFields();
            this.Orientation = Orientation.Vertical;
        }

        protected override void CreateChildElements()
        {
            this.title = new TextPrimitive();
            // The title is drawn in bold on the default control font, while the description keeps
            // its inherited font.
            this.title.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            this.description = new TextPrimitive();
            // The order of the children puts the title above the description in the vertical
            // layout.
            this.Children.Add(this.title);
            this.Children.Add(this.description);
        }
    }
}
