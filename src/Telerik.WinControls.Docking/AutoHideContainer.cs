/*
 * Hosts dockables that are in auto-hide state. The constructor builds a docking site, four edge
 * tab strips kept in a dictionary under the keys "Left", "Right", "Top" and "Bottom", and a popup
 * panel. PerformLayoutList turns a LayoutList into a tab group on the strip chosen by its
 * HidePosition and moves the dockables into the popup. Hovering a tab starts a 300 ms timer whose
 * tick places and shows the popup beside that strip; leaving the tab or moving the mouse out of
 * the popup leads to a later tick that hides it, with a message filter watching mouse moves in
 * between. activeTab decides whether the shown popup takes focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

using Telerik.WinControls.UI;
using Telerik.WinControls;

namespace Telerik.WinControls.Docking
{
	/// <summary>
	/// The control collection comes from CreateControlsInstance and ignores Add, Remove and Clear
	/// once the handle exists, so children can only be added before creation, as the constructor
	/// does.
	/// </summary>
	[ToolboxItem(false)]
	public class AutoHideContainer : ContainerControl
	{
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoHideContainer"/> class.
        /// </summary>
        public AutoHideContainer()
		{
			// The popup is not added to this control's children; OnParentChanged gives it this
			// container's parent so it can overlay neighbouring controls.
			popup = new AutoHidePanel();
            popup.Activate += new EventHandler(popup_Activate);

            // This Add and the strip Adds below work only because the control is not yet created
            // when the constructor runs.
            dockContainer = new AutoHideContent();
            this.Controls.Add(dockContainer);

            this.tabStripHashTable = new Dictionary<String, AutoHideTabStrip>(AUTOHIDE_STRIPS_COUNT);

            // Each strip is looked up by these string keys everywhere (indexer, OnResize,
            // GetPopupRectangle, AutoHideClear), so the four keys must stay exactly as written.
            tabStripHashTable.Add("Left", new AutoHideTabStrip(DockStyle.Left));
            tabStripHashTable["Left"].BeginInit();
            tabStripHashTable["Left"].EndInit();
            this.Controls.Add(tabStripHashTable["Left"]);

            tabStripHashTable.Add("Right", new AutoHideTabStrip(DockStyle.Right));
            tabStripHashTable["Right"].BeginInit();
            tabStripHashTable["Right"].EndInit();
            this.Controls.Add(tabStripHashTable["Right"]);

            tabStripHashTable.Add("Top", new AutoHideTabStrip(DockStyle.Top));
            tabStripHashTable["Top"].BeginInit();
            tabStripHashTable["Top"].EndInit();
            this.Controls.Add(tabStripHashTable["Top"]);

            tabStripHashTable.Add("Bottom", new AutoHideTabStrip(DockStyle.Bottom));
            tabStripHashTable["Bottom"].BeginInit();
            tabStripHashTable["Bottom"].EndInit();
            this.Controls.Add(tabStripHashTable["Bottom"]);

            // All four strips share the same three handlers; the handlers find their strip through
            // the TabItem's ElementTree.Control.
            foreach (AutoHideTabStrip stripTL in tabStripHashTable.Values)
            {
                stripTL.TabStripElement.TabClicked += new TabEventHandler(TabStripElement_TabClicked);
                stripTL.TabStripElement.TabHovered += new TabEventHandler(TabStripElement_TabHovered);
                stripTL.TabStripElement.TabSelected += new TabEventHandler(TabStripElement_TabSelected);
            }

            // The Tag carries the hovered TabItem, or null when the mouse has left a tab; each
            // tick stops the timer, so every Start yields one tick.
            hoverTimer = new Timer();
            hoverTimer.Interval = 300;
            hoverTimer.Tick += new EventHandler(hoverTimer_Tick);
        }

        #endregion

        #region Events

        /// <summary>
        /// Records as activeTab the strip item whose tab wraps the popup's current content.
        /// </summary>
        void popup_Activate(object sender, EventArgs e)
        {
            this.ActivateTab(popup.Tab.Content);
        }
        #endregion

        #region Declarations

        private const int AUTOHIDE_STRIPS_COUNT = 4;

        private Dictionary<String, AutoHideTabStrip> tabStripHashTable;
        /// <summary>
        /// The getter recreates and adds the content if the field is null; the setter casts, so a
        /// DockSite that is not an AutoHideContent throws InvalidCastException.
        /// </summary>
        protected DockSite DockingSite
        {
            get
            {
                if (dockContainer == null)
                {
                    dockContainer = new AutoHideContent();
                    if (!this.Controls.Contains(dockContainer))
                        this.Controls.Add(dockContainer);
                }

                return dockContainer;
            }
            set
            {
                dockContainer = (AutoHideContent)value; 
            }
        }

        private AutoHideContent dockContainer;

        private AutoHidePanel popup;

        const int WM_MOUSEACTIVATE = 0x0021;

        /// <summary>
        /// Created in hoverTimer_Tick and removed on a new hover, by the filter itself when the
        /// mouse leaves the popup, and in Dispose.
        /// </summary>
        private AutoHideMessageFilter filter;

        private Timer hoverTimer;

        /// <summary>
        /// The strip item last clicked or activated; hoverTimer_Tick focuses the popup content only
        /// when it shows this item, and WndProc clears it on clicks outside the strips.
        /// </summary>
        private TabItem activeTab;

        /// <summary>
        /// The getter returns a field that nothing here assigns and the setter ignores its value,
        /// so the property keeps reporting None.
        /// </summary>
        [
        DefaultValue(BorderStyle.None),
        DispId(-504),
        Description("Specifies the border style for a control."),
        Category("Appearance")
        ]
        public virtual BorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            { }
        }

        private BorderStyle borderStyle;

        public AutoHidePanel AutoHidePanel
        {
            get
            {
                return this.popup;
            }
            set
            {
                this.popup = value;
            }
        }

        private double sizeWeight = 0.5;

        public virtual double SizeWeight
        {
            get
            {
                return this.sizeWeight;
            }
            set
            {
                sizeWeight = value;
            }
        }
        #endregion

        #region Public methods

        #region Embedded type: AutoHideEventArgs

        /// <summary>
        /// TabGroup reads through the stored tab, so it needs a non-null tab.
        /// </summary>
        internal class AutoHideEventArgs : EventArgs
        {
            private AutoHideTab tab;
            private DockState dockState;

            public AutoHideEventArgs(AutoHideTab tab, DockState dockState)
            {
                this.tab = tab;
                this.dockState = dockState;
            }

            public AutoHideTab AutoHideTab
            {
                get { return tab; }
            }

            public AutoHideTabGroup TabGroup
            {
                get { return tab.AutoHideTabGroup; }
            }

            public DockState DockState
            {
                get { return dockState; }
            }
        }
        #endregion

        #region Embedded type: AutoHideEventHandler

        internal delegate void AutoHideEventHandler(object sender, AutoHideEventArgs e);
        #endregion

        /// <summary>
        /// Releases the resources used by the <see cref="AutoHideContainer"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The popup normally sits under this container's parent, not under this control,
                // so base disposal would not reach it and it is disposed here.
                this.popup.Activate -= new EventHandler(popup_Activate);

                if (this.popup.Parent != this)
                    this.popup.Dispose();

                if (hoverTimer != null)
                {
                    hoverTimer.Tick -= new EventHandler(hoverTimer_Tick);
                    hoverTimer.Stop();
                    hoverTimer.Dispose();
                }

                Application.RemoveMessageFilter(filter);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Backing delegate for StateChanged; OnStateChanged raises it when handlers are attached.
        /// </summary>
        AutoHideEventHandler AutoHideStateChanged;

		internal event AutoHideEventHandler StateChanged
		{
			add { this.AutoHideStateChanged += value; }
			remove { this.AutoHideStateChanged -= value; }
		}

        #endregion

        #region Internal methods

		internal AutoHideTabGroupCollection LeftTabGroups
		{
			get { return tabStripHashTable["Left"].TabGroups;  }
		}

		
		internal AutoHideTabGroupCollection RightTabGroups
		{
			get { return tabStripHashTable["Right"].TabGroups; }
		}

		internal AutoHideTabGroupCollection TopTabGroups
		{
            get { return tabStripHashTable["Top"].TabGroups; }
		}

		internal AutoHideTabGroupCollection BottomTabGroups
		{
            get { return tabStripHashTable["Bottom"].TabGroups; }
		}

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a key other than the four, so the
        /// null result only comes from a stored null strip.
        /// </summary>
        internal AutoHideTabGroupCollection this[string position]
        {
            get {
                if(tabStripHashTable[position] != null)
                    return tabStripHashTable[position].TabGroups;

                return null;
            }
        }

		/// <summary>
		/// Builds a new collection on every read, with a new AutoHideTab around each content from
		/// every group of every strip; the temporary group's TabStrip ends up as the last strip
		/// that had tabs.
		/// </summary>
		internal AutoHideTabCollection Tabs
		{
			get
			{
                AutoHideTabGroup tempGroup = new AutoHideTabGroup();
                AutoHideTabCollection tempCollection = new AutoHideTabCollection(tempGroup);
                
                foreach (AutoHideTabStrip tabStrip in tabStripHashTable.Values)
			    {
				    for (int i = 0; i < tabStrip.TabGroups.Count; i++)
				    {
					    for (int j = 0; j < tabStrip.TabGroups[i].Tabs.Count; j++)
					    {
							tempGroup.TabStrip = tabStrip;
                            tempCollection.Add(new AutoHideTab(tabStrip.TabGroups[i].Tabs[j].Content));
					    }
				    }
			    }

                return tempCollection;
            
			}
		}

	
        protected override void OnParentChanged(EventArgs e)
		{
			// Puts the popup beside this container under the same parent; DockManager becomes null
			// unless this container is a DockingManager.
			this.popup.Parent = this.Parent;
			this.popup.DockManager = this as DockingManager;

			base.OnParentChanged (e);
		}
		
        protected override ControlCollection CreateControlsInstance()
        {
            return new AutoHideControlCollection(this);
        }

        /// <summary>
        /// Keeps a visible popup glued to its edge. Example: Bounds (0,0,800,600), only the left
        /// strip visible at width 25, popup docked Left with width 200: left 25, top 0, right 225,
        /// bottom 600, giving (25,0,200,600). Bounds are in parent coordinates, matching the
        /// popup's shared parent.
        /// </summary>
        protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			if (this.popup.Visible)
			{
				Rectangle rectangle = this.Bounds;
                int left = tabStripHashTable["Left"].Visible ? rectangle.Left + tabStripHashTable["Left"].Width : rectangle.Left;
                int top = tabStripHashTable["Top"].Visible ? rectangle.Top + tabStripHashTable["Top"].Height : rectangle.Top;
                int right = tabStripHashTable["Right"].Visible ? rectangle.Right - tabStripHashTable["Right"].Width : rectangle.Right;
                int bottom = tabStripHashTable["Bottom"].Visible ? rectangle.Bottom - tabStripHashTable["Bottom"].Height : rectangle.Bottom;

				switch (this.popup.Dock)
				{
					case DockStyle.Bottom:
                        top = bottom - popup.Height;
						break;
					case DockStyle.Left:
                         right = left + popup.Width;
						break;
					case DockStyle.Right:
                        left = right - popup.Width;
						break;
					case DockStyle.Top:
						bottom = top + popup.Height;
						break;
				}
                popup.Bounds = new Rectangle(left, top, right - left, bottom - top);
			}
		}

        protected override void WndProc(ref Message m)
        {

            switch (m.Msg)
            {
                // A mouse press on this container hides the popup and clears activeTab unless the
                // pointer is over one of the strips; the message is always passed on to
                // base.WndProc.
                case WM_MOUSEACTIVATE:
                    bool hide = true;

                    foreach (AutoHideTabStrip strip in tabStripHashTable.Values)
                    {
                        if (strip.HitTest(this.PointToClient(Control.MousePosition)))
                        {
                            hide = false;
                            break;
                        }
                    }

                    if (hide)
                    {
                        if (this.popup.Visible)
                        {
                            popup.Hide();
                        }
                       
                        activeTab = null;
                    }
                    break;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Write-only; applies the theme name to every strip and to the popup's presenter.
        /// </summary>
        internal string AutoHideThemeName
        {
            set
            {
                foreach (AutoHideTabStrip strip in tabStripHashTable.Values)
                {
                    strip.ThemeName = value;
                    popup.Presenter.ThemeName = value;
                }
            }
        }

		/// <summary>
		/// Two paths. If a strip already has a group tagged with this list, the popup is hidden,
		/// tabs of items no longer in AutoHide are removed, missing tabs of AutoHide items are
		/// added, and the method returns. Otherwise a new group is built, but only when some item
		/// is in AutoHide.
		/// </summary>
		internal void PerformLayoutList(LayoutList list)
		{
            foreach (AutoHideTabStrip tabStrip in tabStripHashTable.Values)
			{
				for (int i = 0; i < tabStrip.TabGroups.Count; i++)
				{
					if (tabStrip.TabGroups[i].Tag == list)
					{
						if (this.popup.Visible)
							this.popup.Visible = false;

						for (int j = 0; j < list.Count; ++j)
						{
							// An item that left auto-hide loses its tab; if that empties the
							// group, the group is removed and processing of the list stops.
							if (list[j].DockState != DockState.AutoHide)
							{
								for (int k = 0; k < tabStrip.TabGroups[i].Tabs.Count; k++)
								{
									if (list[j] == tabStrip.TabGroups[i].Tabs[k].Content)
									{
										tabStrip.TabGroups[i].Tabs.RemoveAt(k);
										break;
									}
								}

								if (tabStrip.TabGroups[i].Tabs.Count == 0)
								{
									tabStrip.TabGroups.RemoveAt(i);
									break;
								}

								if (tabStrip.TabGroups.Count == 0)
									break;

								continue;
							}

							// An item still auto-hidden gets a tab only if none wraps it yet, so
							// repeated calls add no duplicates.
							bool found = false;
							for (int k = 0; k < tabStrip.TabGroups[i].Tabs.Count; k++)
							{
								if (list[j] == tabStrip.TabGroups[i].Tabs[k].Content)
								{
									found = true;
									break;
								}
							}

							if (!found)
							{
								AutoHideTab tab = new AutoHideTab((Control)list[j]);
								tab.LayoutList = list;
								tabStrip.TabGroups[i].Tabs.Add(tab);
							}
						}

                    
						return;
					}
				}
			}

			bool containAutoHide = false;
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].DockState == DockState.AutoHide)
				{
					containAutoHide = true;
					break;
				}
			}

			if (!containAutoHide)
				return;

            AutoHideTabGroup tempGroup = new AutoHideTabGroup();

            AutoHideTabGroupCollection tabGroups = null;
            // HidePosition picks the strip; any other value falls back to the left strip.
            switch (list.HidePosition)
            {
                case DockPosition.Left:
                    tabGroups = this["Left"];
                    break;
                case DockPosition.Right:
                    tabGroups = this["Right"];
                    break;
                case DockPosition.Top:
                    tabGroups = this["Top"];
                    break;
                case DockPosition.Bottom:
                    tabGroups = this["Bottom"];
                    break;
                default:
                    tabGroups = this["Left"];
                    break;
            }

            // Links the new group to the chosen strip before tabs are added; the group's Tag is
            // the list, which the first path above matches on later calls.
            tempGroup.TabStrip = tabGroups.TabStrip;

			tempGroup.Tag = list;

			for (int i = 0; i < list.Count; ++i)
			{
				// Hidden items are skipped; every other item is set to AutoHide, gets a tab, is
				// made invisible and, outside design mode, is moved into the popup.
				if (list[i].DockState == DockState.Hidden)
					continue;

                ((ISupportDockingInternal)list[i]).SetState(DockState.AutoHide);

				AutoHideTab tabTemp = new AutoHideTab((Control)list[i]);
				
				tabTemp.LayoutList = list;
				tempGroup.Tabs.Add(tabTemp);

                list[i].Visible = false;

                if (!this.DesignMode)
                     popup.Controls.Add((Control)list[i]);
			}

			list.BuildList = false;

			// The group is added to the strip only after all its tabs exist.
			tabGroups.Add(tempGroup); 
		}

		/// <summary>
		/// Finds the strip item whose Tag is the AutoHideTab wrapping the content and stores it as
		/// activeTab; with no match activeTab is left as it was.
		/// </summary>
		private void ActivateTab(System.Windows.Forms.Control content)
		{
            foreach (AutoHideTabStrip tabStrip in tabStripHashTable.Values)
			{
				for (int i = 0; i < tabStrip.TabGroups.Count; i++)
				{
					for (int j = 0; j < tabStrip.TabGroups[i].Tabs.Count; j++)
					{
						if (content == tabStrip.TabGroups[i].Tabs[j].Content)
						{
							foreach (TabItem tab in tabStrip.Items)
								if (tab.Tag == tabStrip.TabGroups[i].Tabs[j])
								{
									activeTab = tab;
									return;
								}
						}
					}
				}
			}
		}
	

		internal bool PopupVisible
		{
			get {  return this.popup.Visible;  }
		}

		internal void HidePopup()
		{
			if (this.popup.Visible)
				this.popup.Hide();
		}

		/// <summary>
		/// Returns the popup's HiddenControls followed by its child controls, or null when both are
		/// empty. Example: 2 hidden and 3 children give 5 entries, hidden at indexes 0 and 1 and
		/// children at 2 to 4.
		/// </summary>
		internal System.Windows.Forms.Control[] AutoHideDockables
		{
			get
			{
				System.Windows.Forms.Control[] hiddenControls = new System.Windows.Forms.Control[this.popup.HiddenControls.Count + this.popup.Controls.Count];

				int i = 0;
				for (; i < popup.HiddenControls.Count; ++i)
					hiddenControls[i] = popup.HiddenControls[i];

				int j = 0;
				for (; j < popup.Controls.Count; ++j)
					hiddenControls[i+j] = popup.Controls[j];

				if (i == 0 && j == 0)
					return null;

				return hiddenControls;
			}
		}

		/// <summary>
		/// The content of the tab the popup currently shows, or null when it has none.
		/// </summary>
		internal System.Windows.Forms.Control PopupContent
		{
			get {
                if (this.popup.Tab != null)
				    return popup.Tab.Content;
                return null;
            }
		}

		/// <summary>
		/// Marks the content's strip item as activeTab, hides any open popup and starts the hover
		/// timer with that item, so the next tick shows the popup and, since the item equals
		/// activeTab, focuses its content.
		/// </summary>
		internal void ActivateContent(System.Windows.Forms.Control content)
		{
			foreach (AutoHideTabStrip tabStrip in tabStripHashTable.Values)
			{
				for (int i = 0; i < tabStrip.TabGroups.Count; i++)
				{
					for (int j = 0; j < tabStrip.TabGroups[i].Tabs.Count; j++)
					{
						if (content == tabStrip.TabGroups[i].Tabs[j].Content)
						{
							foreach (TabItem tab in tabStrip.Items)
								if (tab.Tag == tabStrip.TabGroups[i].Tabs[j])
								{
									activeTab = tab;
									break;
								}
							if (activeTab != null)
							{
								if (popup.Visible)
                                {
                                    popup.Hide();  
                                }

								hoverTimer.Tag = activeTab;
								hoverTimer.Start();
							}
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Renames the strip item of the given content; does nothing when no tab wraps it.
		/// </summary>
		internal void SetText(System.Windows.Forms.Control content, string text)
		{
			foreach (AutoHideTabStrip tabStrip in tabStripHashTable.Values)
			{
				for (int i = 0; i < tabStrip.TabGroups.Count; i++)
				{
					for (int j = 0; j < tabStrip.TabGroups[i].Tabs.Count; j++)
					{
						if (content == tabStrip.TabGroups[i].Tabs[j].Content)
						{
							foreach (TabItem tab in tabStrip.Items)
								if (tab.Tag == tabStrip.TabGroups[i].Tabs[j])
								{
									tab.Text = text;
									return;
								}
						}
					}
				}
			}
		}
        internal virtual void OnStateChanged(AutoHideEventArgs e)
        {
            if (AutoHideStateChanged != null)
				AutoHideStateChanged(this, e);
		}

        #endregion

        #region Client Utility Functions

        /// <summary>
        /// Uses the same inner rectangle as OnResize. A DockWindow's AutoHideSize is used unless a
        /// side is 0 or larger than the docking site, in which case that side falls back to a third
        /// of the container; other content always gets a third. Example: container 900x600,
        /// AutoHideSize (0,250), site height 550, visible right strip 25 wide: size 300x250; on the
        /// right edge right=875, left=575, so the popup is 300 wide and the full inner height.
        /// </summary>
        private Rectangle GetPopupRectangle(TabItem tab)
		{
			AutoHideTab activeAutoHideTab = tab.Tag as AutoHideTab;
			if (activeAutoHideTab == null)
				return Rectangle.Empty;

			Rectangle rectangle = this.Bounds;
            int left = tabStripHashTable["Left"].Visible ? rectangle.Left + tabStripHashTable["Left"].Width : rectangle.Left;
            int top = tabStripHashTable["Top"].Visible ? rectangle.Top + tabStripHashTable["Top"].Height : rectangle.Top;
            int right = tabStripHashTable["Right"].Visible ? rectangle.Right - tabStripHashTable["Right"].Width : rectangle.Right;
            int bottom = tabStripHashTable["Bottom"].Visible ? rectangle.Bottom - tabStripHashTable["Bottom"].Height : rectangle.Bottom;

			Size popupSize = new Size(this.Bounds.Width / 3, this.Bounds.Height / 3);
			DockWindow w = activeAutoHideTab.Content as DockWindow;

			if (w != null)
			{
				popupSize = w.AutoHideSize;

				if (popupSize.Width == 0 || popupSize.Width > this.DockingSite.Width)
                    popupSize.Width = this.Bounds.Width / 3;

				if (popupSize.Height == 0 || popupSize.Height > this.DockingSite.Height)
					popupSize.Height = this.Bounds.Height / 3;

			}

			// Only the edge's inner side moves; the other axis keeps the full inner span.
			switch (((AutoHideTabStrip)tab.ElementTree.Control).Dock)
			{
                case DockStyle.Bottom:
                    top = bottom - popupSize.Height;
                    break;
                case DockStyle.Left:
                    right = left + popupSize.Width;
                    break;
                case DockStyle.Right:
                    left = right - popupSize.Width;
                    break;
                case DockStyle.Top:
                    bottom = top + popupSize.Height;
                    break;
			}

            return new Rectangle(left, top, right - left, bottom - top);        
		}

        #endregion

        #region TabStrip Events
        /// <summary>
        /// Sets activeTab to the clicked item; the popup counts as Active only if focusing its
        /// content succeeds.
        /// </summary>
        private void TabStripElement_TabClicked(object sender, TabEventArgs args)
        {
            activeTab = args.TabItem;
            if (popup.Tab != null)
            {
                if (popup.Tab.Content != null)
                    popup.Active = popup.Tab.Content.Focus();
            }
            
           
        }

        /// <summary>
        /// Fires on both enter and leave. On enter the filter is removed and the item stored; if
        /// the popup already shows this item nothing else happens and the timer is not restarted.
        /// Otherwise the popup is hidden without animation and animation is switched back on for
        /// the next Show.
        /// </summary>
        private void TabStripElement_TabHovered(object sender, TabEventArgs args)
        {
            if (args.TabItem.IsMouseOver)
            {
                Application.RemoveMessageFilter(this.filter);

                hoverTimer.Tag = args.TabItem;
                if (popup.Visible &&
                    popup.Tab != null &&
                    ((AutoHideTab)args.TabItem.Tag).Content == popup.Tab.Content)
                    return;

                popup.Animate = false;
                if (popup.Visible)
                    popup.Hide();

                popup.Animate = true;
            }
            else
                hoverTimer.Tag = null;

            hoverTimer.Start();
            
        }

        /// <summary>
        /// A selection on a strip is reset to none at once.
        /// </summary>
        private void TabStripElement_TabSelected(object sender, TabEventArgs args)
        {
            ((AutoHideTabStrip)args.TabItem.ElementTree.Control).SelectedTab = null;
        }

        #endregion

        #region Timer Events
        /// <summary>
        /// With a tab in the Tag the popup is docked to that strip's edge, sized and shown if
        /// hidden or empty, and is Active and focused only when the tab is activeTab. With no tab
        /// the popup is hidden if the mouse is outside it and it is not active; otherwise the
        /// message filter is installed to wait for the mouse to leave.
        /// </summary>
        private void hoverTimer_Tick(object sender, EventArgs e)
        {
            this.hoverTimer.Stop();

            if (this.DesignMode)
                return;

            if (hoverTimer.Tag != null)
            {
                TabItem tab = (TabItem)hoverTimer.Tag;

                popup.Dock = ((AutoHideTabStrip)tab.ElementTree.Control).Dock;
                popup.Tab = tab.Tag as AutoHideTab;
                popup.Bounds = GetPopupRectangle(tab);
                
                if (!popup.IsDisposed)
                {
                    if (!popup.Visible || popup.Bounds.IsEmpty)
                    {
                        popup.Show();
                        popup.Active = (activeTab == tab);
                        if (popup.Active)
                            popup.Tab.Content.Focus();
                    }
                    
                }
            }
            else
            {
                // Popup bounds are in its parent's coordinates, so the mouse position is converted
                // through the parent.
                if (this.popup.Visible && !this.popup.Bounds.Contains(this.popup.Parent.PointToClient(Control.MousePosition)))
                {
                    if (!this.popup.Active)
                        this.popup.Hide();
                }
                else
                {
                    this.filter = new AutoHideMessageFilter(this);
                    Application.AddMessageFilter(this.filter);
                }
            }

        }
        #endregion

        #region Message Filter
        /// <summary>
        /// Watches WM_MOUSEMOVE for the whole application and always returns false so every message
        /// is still dispatched. While the popup is visible and not resizing, a move outside it
        /// removes the filter and restarts the timer; with a null Tag that tick hides the popup.
        /// </summary>
        internal class AutoHideMessageFilter : IMessageFilter
        {
            private AutoHideContainer container;

            public AutoHideMessageFilter(AutoHideContainer container)
            {
                this.container = container;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == NativeMethods.WM_MOUSEMOVE)
                {
                    if(this.container.AutoHidePanel.IsResizing)
                        return false;

                    if (this.container.AutoHidePanel.Visible)
                    {
                        // if the mouse moves outside of the popup, restart the timer that hides it
                        if (!this.container.AutoHidePanel.Bounds.Contains(this.container.AutoHidePanel.Parent.PointToClient(Control.MousePosition)))
                        {
                            Application.RemoveMessageFilter(this);
                            this.container.hoverTimer.Start();
                            
                        }
                    }
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Removes only IDockable children from the popup; the index advances only when nothing is
        /// removed, because RemoveAt shifts later children down. Then empties the groups and items
        /// of all four strips.
        /// </summary>
        internal void AutoHideClear()
        {
            if (popup != null)
            {
                int j = 0;
                while (j < popup.Controls.Count)
                {
                    if (popup.Controls[j]  is IDockable)
                    {
                        popup.Controls.RemoveAt(j);
                        
                    }
                    else
                        ++j;
                }
            }

            tabStripHashTable["Left"].TabGroups.Clear();
            tabStripHashTable["Left"].Items.Clear();
            tabStripHashTable["Right"].TabGroups.Clear();
            tabStripHashTable["Right"].Items.Clear();
            tabStripHashTable["Top"].TabGroups.Clear();
            tabStripHashTable["Top"].Items.Clear();
            tabStripHashTable["Bottom"].TabGroups.Clear();
            tabStripHashTable["Bottom"].Items.Clear();
        }

        /// <summary>
        /// Applies one color to the four strips and, when present, to the popup.
        /// </summary>
        internal void SetAutoHideBackColor(Color color)
        {
            tabStripHashTable["Left"].BackColor = color;
            tabStripHashTable["Right"].BackColor = color;
            tabStripHashTable["Top"].BackColor = color;
            tabStripHashTable["Bottom"].BackColor = color;

            if (popup != null)
                popup.BackColor = color;
        }
	}
}
