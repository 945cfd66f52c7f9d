/*
 * Presents a list of the docking manager's dockable windows and activates the one the user picks.
 * Each time the form becomes visible, it rebuilds the list and preselects the active window.
 * Selecting an item shows that item's description. A click on an item, or HideSelector(true),
 * activates the selected dockable through the base class. The list is then emptied until the next
 * show, and OnSelectNextWindow cycles the selection in between.
 */
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;

namespace Telerik.WinControls.Docking.Assistance
{
    public class DefaultDockableSelector : DockableSelectorBase
	{
		private System.ComponentModel.IContainer components;
        private RadDockableSelector radDockableSelector1;
        /// <summary>
        /// This value is kept only in this field. The inner selector control gets its theme name
        /// from InitializeComponent and ShowThemeDesigner instead.
        /// </summary>
        private string themeName;

        public string ThemeName
        {
            get { return themeName; }
            set { themeName = value; }
        }
		public DefaultDockableSelector()
		{
			//
			// Required for Windows Form Designer support
			//
            this.InitializeComponent();
            // Dispose detaches both handlers with new delegates. They have the same target and
            // method, and delegate equality treats them as the same subscription.
            this.radDockableSelector1.List.ItemClicked += new Telerik.WinControls.UI.RadListViewEventHandler(List_ItemClicked);
            this.radDockableSelector1.List.ItemSelected += new Telerik.WinControls.UI.RadListViewEventHandler(List_ItemSelected);
		}

        void List_ItemSelected(object sender, Telerik.WinControls.UI.RadListViewItem item)
        {
            // A null description leaves the text already shown in place. The panel is cleared only
            // when the list is rebuilt on show.
            if ((item.Tag as IDockable).Description != null)
            {
                this.radDockableSelector1.Description.Description = (item.Tag as IDockable).Description;
            }
        }

        public void ShowThemeDesigner()
        {
            if (this.radDockableSelector1.ThemeName == null)
            {
                this.radDockableSelector1.ThemeName = "";
            }
            // The theme designer works on the inner selector control, not on this form, and
            // ShowDialog keeps it modal.
            Telerik.WinControls.Themes.Design.IThemeBuilder builder = Telerik.WinControls.Themes.Design.ThemeDesignerService.CreateDesignerInstance();

            builder.InitializeThemeDesignerForControl(this.radDockableSelector1);
            builder.ShowDialog();
        }

        public override void OnSelectWindow()
		{
            // Activates the dockable held in the selected item's Tag. With no selection, or a Tag
            // of another type, nothing happens.
            Telerik.WinControls.UI.RadListViewItem item = (Telerik.WinControls.UI.RadListViewItem)this.radDockableSelector1.List.SelectedItem;
			if (item != null)
			{
                if (item.Tag is IDockable)
				{
                    IDockable dockable = (IDockable)item.Tag;

					dockable.Activate();
				}
			}
		}
		public override void OnSelectNextWindow()
		{
			// Moves one item forward and wraps to the first. With three items, index 2 goes to 0.
			// With no selection (index -1), the first item is chosen because -1 is below 2.
			if (this.radDockableSelector1.List.SelectedIndex < this.radDockableSelector1.List.Items.Count - 1)
			{
				this.radDockableSelector1.List.SelectedIndex = this.radDockableSelector1.List.SelectedIndex+1;
			}
			else
			{
                this.radDockableSelector1.List.SelectedIndex = 0;
			}
		}
		public override void HideSelector(bool selectWindow)
		{
			// The base call hides the form and, when requested, activates the selected item. The
			// list is cleared only afterwards so that the selection is still there for
			// OnSelectWindow.
			base.HideSelector(selectWindow);

            this.radDockableSelector1.List.Items.Clear();
		}

        protected override void OnVisibleChanged(EventArgs e)
        {
            // The base override installs or removes the mouse hook. The list refresh below runs
            // only on show outside the designer.
            base.OnVisibleChanged(e);

            if (this.DesignMode)
            {
                return;
            }

            if (this.Visible)
            {
                // refresh dockable collection
                this.radDockableSelector1.List.Items.Clear();
                this.radDockableSelector1.Description.Title = "";
                this.radDockableSelector1.Description.Description = "";
                bool isSelectedItemFound = false;

                // Windows in any of these four states are offered. Each item gets its dockable as
                // the second constructor argument, and the handlers here read it back from Tag.
                DockableWindowCollection dockableCollection =
                    this.dockingManager.GetManagedDockables(DockState.Floating
                        | DockState.Docked
                        | DockState.TabbedDocument
                        | DockState.AutoHide);

                foreach (IDockable dockable in dockableCollection)
                {
                    Telerik.WinControls.UI.RadListViewItem item = new Telerik.WinControls.UI.RadListViewItem(dockable.Text, dockable);
                    this.radDockableSelector1.List.Items.Add(item);
                    if (dockable == this.dockingManager.PrimarySite.Active)
                    {
                        this.radDockableSelector1.List.SelectedItem = item;
                        isSelectedItemFound = true;
                    }
                }
                // If no item matches the primary site's active window, the first item is selected.
                // An empty collection leaves nothing selected.
                if (!isSelectedItemFound)
                {
                    if (this.radDockableSelector1.List.Items.Count > 0)
                    {
                        this.radDockableSelector1.List.SelectedIndex = 0;
                    }
                }
            }
        }

        private void List_ItemClicked(object sender, Telerik.WinControls.UI.RadListViewItem item)
		{
			// A click closes the selector and activates whichever item is selected at that moment.
			HideSelector(true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            this.radDockableSelector1.List.ItemClicked -= new Telerik.WinControls.UI.RadListViewEventHandler(List_ItemClicked);
            this.radDockableSelector1.List.ItemSelected -= new Telerik.WinControls.UI.RadListViewEventHandler(List_ItemSelected);

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radDockableSelector1 = new Telerik.WinControls.Docking.Assistance.RadDockableSelector();
            ((System.ComponentModel.ISupportInitialize)(this.radDockableSelector1)).BeginInit();
            this.SuspendLayout();
            // 
            // radDockableSelector1
            // 
            this.radDockableSelector1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radDockableSelector1.Location = new System.Drawing.Point(0, 0);
            this.radDockableSelector1.Name = "radDockableSelector1";
            this.radDockableSelector1.Size = new System.Drawing.Size(335, 274);
            this.radDockableSelector1.TabIndex = 0;
            this.radDockableSelector1.Text = "radDockableSelector1";
            this.radDockableSelector1.ThemeName = "ControlDefault";
            // 
            // DefaultDockableSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(335, 274);
            this.Controls.Add(this.radDockableSelector1);
            this.Name = "DefaultDockableSelector";
            this.Text = "DefaultIDockableSelector";
            ((System.ComponentModel.ISupportInitialize)(this.radDockableSelector1)).EndInit();
            this.ResumeLayout(false);

        }

		#endregion
	}
}
