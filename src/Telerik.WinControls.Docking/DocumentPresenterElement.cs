/*
 * Shows a LayoutList of dockables as a tabbed document area. A tab strip, a close button and a
 * drop-down menu of the visible tabs sit above a content primitive, and that primitive's bounds go
 * to the owning DockSite through SetExplicitLayout. Initialize or Refresh binds a list: it
 * subscribes to the list's change, active-element and visibility events and keeps one DockableTab
 * per element. List events add or remove tabs and select the active one, with processTabChanges
 * off so the selection does not loop back. User tab clicks go through TabSelecting and
 * TabSelected, which raise DockingManager events. SetDockManager must come before Initialize for
 * the DockingStateChanged subscription to be made.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.UI;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.Docking
{
    public class DocumentPresenterElement : RadItem, ISupportDockingInternal, ILayoutPresenter
    {
        #region Fields

        /// <summary>
        /// Set through SetDockManager. Handlers cast it to DockingManager, and Initialize
        /// subscribes to its DockingStateChanged only if it is already set at that point.
        /// </summary>
        IDockManager manager;
		/// <summary>
		/// Set through SetDockingSite. No drag starts while it is null, and Initialize deactivates
		/// it before activating this presenter.
		/// </summary>
		IDockingSite site;
		/// <summary>
		/// Last dockable passed to RaiseActivated. RaiseActivated uses it to skip repeat
		/// activations of the same element, and EnsureActive checks whether it has been hidden.
		/// </summary>
		IDockable active;
        DockingTabStripElement tabStripElement;
        FillPrimitive background;
        BorderPrimitive border;
        DockContentPrimitive contentPrimitive;
        DockPresenterLayout layoutPanel;
        LayoutList list;

        CaptionLayout actionPanel;
        CaptionButton closeButton;
        RadDropDownButtonElement dropDownButton;
        LinePrimitive line;
        StripLayoutPanel commandPanel;

        /// <summary>
        /// Cleared by list_ActiveElementChanged while it selects a tab in code. The TabSelecting
        /// and TabSelected handlers then skip manager events and activation for a change the list
        /// already made.
        /// </summary>
        bool processTabChanges = true;
        /// <summary>
        /// Tab last made active through list_ActiveElementChanged. Its bold font is reset when
        /// another tab takes over, and selecting it again raises no DockTabChanging or
        /// DockTabChanged event.
        /// </summary>
        DockableTab prevTab;
        bool isActive;
        /// <summary>
        /// Set by a drop-down menu click, so the following active-element change may move the
        /// chosen tab to the front of the strip. It is reset after every active-element change.
        /// </summary>
        bool beginReorder;
        #endregion

        #region Lifecycle

        /// <summary>
        /// Leaves the element unbound. Initialize or Refresh must supply a LayoutList before the
        /// list-driven handlers do any work.
        /// </summary>
        public DocumentPresenterElement()
        {
        }

        public DocumentPresenterElement(LayoutList list)
        {
			Initialize(list);
        }

        [Browsable(false)]
        public Rectangle PresenterClientBounds 
        { 
            // Takes the content primitive's rectangle in the hosting control's coordinates, goes
            // through screen coordinates, and returns it in the parent control's client space. It
            // returns Rectangle.Empty when there is no element tree, no parent, or the parent is
            // disposed or disposing.
            get 
            {
                Rectangle boundingRect = new Rectangle(contentPrimitive.LocationToControl(), contentPrimitive.Size);

                if (this.ElementTree == null || this.ElementTree.Control.Parent == null || this.ElementTree.Control.Parent.IsDisposed || this.ElementTree.Control.Parent.Disposing)
                {
                    return System.Drawing.Rectangle.Empty;
                }
                // The rectangle goes through screen coordinates because the dockables are laid out
                // on the parent control, not on the control that hosts this element.
                Rectangle screenBounds = this.ElementTree.Control.RectangleToScreen(boundingRect);
                return this.ElementTree.Control.Parent.RectangleToClient(screenBounds);
            } 
        }


        [Browsable(false)]
        public Rectangle PresenterClientRectangle
        {
            get
            {
                return new Rectangle(contentPrimitive.LocationToControl(), contentPrimitive.Size);
            }
        }

        public bool IsActive
        {
            get { return isActive; }
        }

        /// <summary>
        /// Uses the list's active element, or the first element if none is set. It copies the
        /// element's text to the tab when they differ, lays the list out in the client bounds and
        /// forwards activation to the element.
        /// </summary>
        public void Activate()
        {
            if (list != null && list.Count > 0)
            {
                IDockable first = list.Count > 0 ? list[0] : null;
                IDockable activeElement = list.ActiveElement != null ? list.ActiveElement : first;

                DockableTab tab = GetTabByElement(activeElement);

                if (tab != null && tab.Text != activeElement.Text)
                {
                    tab.Text = activeElement.Text;
                }                

                // A disposed or disposing control returns here, before the layout and before
                // isActive is set, so the presenter stays inactive.
                Control control = activeElement as Control;                
                if (control != null && (control.IsDisposed || control.Disposing))
                {
                    return;
                }

                ((DockSite)activeElement.DockingSite).SetExplicitLayout(this.LayoutList, PresenterClientBounds);

                // RaiseActivated forwards only when the element differs from the last active one
                // or the presenter was inactive. isActive is still false at this point on a first
                // activation, so that first activation is always forwarded.
                RaiseActivated(activeElement, EventArgs.Empty);
            }
            // Also reached when the list is null or empty, so the presenter counts as active even
            // with no documents.
            this.isActive = true;
        }

        /// <summary>
        /// Works only while the presenter is active. The deactivated element is chosen as in
        /// Activate (active element, else the first), and with a null or empty list a null sender
        /// is passed, which RaiseDeactivated ignores.
        /// </summary>
        public void Deactivate()
        {
            if (this.IsActive)
            {
                IDockable first = list != null && list.Count > 0 ? list[0] : null;
                IDockable activeElement = list != null && list.ActiveElement != null ? list.ActiveElement : first;

                RaiseDeactivated(activeElement, EventArgs.Empty);
                this.isActive = false;
            }
        }

        public LayoutPanel CommandPanel
        {
            get
            {
                return this.commandPanel;
            }
        }

        public RadDropDownButtonElement ActiveItemsDropDownButton
        {
            get
            {
                return this.dropDownButton;
            }
        }	
        
        [Browsable(false)]
        public RadTabStripElement TabStripElement
        {
            get
            {
                return this.tabStripElement;
            }
        }

        /// <summary>
        /// True shows the strip every time. False hides it only while the strip holds zero or one
        /// tab. With two or more tabs a false value is ignored and the getter still returns true.
        /// </summary>
        [DefaultValue(true)]
        public bool TabStripVisible 
        {
            get
            {
                return this.TabStripElement.Visibility == ElementVisibility.Visible;
            }
            set
            {
                if (value)
                {
                    this.TabStripElement.Visibility = ElementVisibility.Visible;
                }
                else
                {
                    if (this.tabStripElement.Items.Count < 2)
                    {
                        this.TabStripElement.Visibility = ElementVisibility.Collapsed;
                    }
                }

                // After any change, the active element is laid out again against the current
                // client bounds unless its control is being disposed.
                if (list != null && list.ActiveElement != null && list.ActiveElement != null 
                    && list.ActiveElement.DockingSite != null)
                {
                    Control control = list.ActiveElement as Control;
                    if (control != null && (control.IsDisposed || control.Disposing))
                    {
                        return;
                    }
                    ((DockSite)list.ActiveElement.DockingSite).SetExplicitLayout(this.LayoutList, this.PresenterClientBounds);
                }
            }
        }


        #endregion

        #region Handlers

        /// <summary>
        /// While the left button drags a tab, leaving the strip's bounds starts an immediate drag
        /// of the active element out of the document area.
        /// </summary>
        void DocumentPresenterElement_MouseMove(object sender, MouseEventArgs e)
        {
            if (list == null)
            {
                return;
            }
            if (e.Button == MouseButtons.Left && tabStripElement.IsDragging)
            {
                // The cursor is converted to strip-local coordinates so it can be tested against
                // BoundingRectangle.
                Point p = tabStripElement.PointFromScreen(Control.MousePosition);

                if (!tabStripElement.BoundingRectangle.Contains(p))
                {
                    InitiateDragDropOperation(list.ActiveElement, true);
                }
            }
        }

        /// <summary>
        /// Handles only clicks on the selected tab: a right click opens the tab context menu and a
        /// middle click hides the element. Clicks on other tabs or outside the selected tab do
        /// nothing here.
        /// </summary>
        void tabStripElement_MouseUp(object sender, MouseEventArgs e)
        {
            if (tabStripElement.SelectedTab == null)
            {
                return;
            }

			DockableTab tab;

            //Context Menu
            if (e.Button == MouseButtons.Right)
            {
                // The click point counts only if it falls inside the selected tab's
                // ControlBoundingRectangle.
                Rectangle tabBounds = tabStripElement.SelectedTab.ControlBoundingRectangle;
                if (tabBounds.Contains(new Point(e.X, e.Y)))
                {
					tab = (DockableTab)tabStripElement.SelectedTab;
					// A DockWindow reuses its own context menu, switched to tab-context mode. Any
					// other dockable gets a new DockContextMenu built for it.
					if (tab.Element is DockWindow)
					{
						((DockWindow)tab.Element).DockContextMenu.TdiContextMenuMode = TdiContextMenuMode.TabContext;
						((DockWindow)tab.Element).DockContextMenu.Show(Control.MousePosition);
					}
					else
					{
						DockContextMenu menu = new DockContextMenu(tab.Element);
						menu.TdiContextMenuMode = TdiContextMenuMode.TabContext;
						menu.Show(Control.MousePosition);
					}
                    return;
                }
            }            

            //Close docked window
            if (e.Button == MouseButtons.Middle)
            {
                Rectangle tabBounds = tabStripElement.SelectedTab.ControlBoundingRectangle;
                if (tabBounds.Contains(new Point(e.X, e.Y)))
                {
					tab = (DockableTab)tabStripElement.SelectedTab;
					if (tab != null && tab.Element != null)
					{
						// A middle click sets the state to Hidden, unlike the close button, which
						// calls CloseDocument on the site.
						tab.Element.DockState = DockState.Hidden;
					}
                }
            }                
        }

        /// <summary>
        /// Closes the selected tab's element through its own DockSite. Nothing happens when no tab
        /// is selected or the tab has no element.
        /// </summary>
        void closeButton_Click(object sender, EventArgs e)
        {
            if (tabStripElement.SelectedTab != null)
            {
				DockableTab tab = tabStripElement.SelectedTab as DockableTab;
				if (tab != null && tab.Element != null)
				{
					DockSite site = tab.Element.DockingSite as DockSite;
					site.CloseDocument(tab.Element);
				}
            }
        }

        /// <summary>
        /// Rebuilds the drop-down menu from the strip's tabs. The arguments are not read, so
        /// manager_DockingStateChanged can call it with nulls to refresh the menu.
        /// </summary>
        void Items_ItemsChanged(RadItemCollection changed, RadItem target, ItemsChangeOperation operation)
        {
            // Handlers are detached from the old menu items and the current tabs before the
            // rebuild and attached again after it, so repeated rebuilds do not stack duplicate
            // handlers on tabs that stay in the strip.
            UnWireEvents();

            dropDownButton.Items.Clear();

            for (int i = 0; i < tabStripElement.Items.Count; i++)
            {
                // Collapsed tabs, whose elements are not shown, are left out of the menu.
                if (tabStripElement.Items[i].Visibility == ElementVisibility.Visible)
                {
                    RadMenuItem item = new RadMenuItem();
                    item.AccessibleDescription = "";
                    item.AccessibleName = "";
                    item.AccessibleRole = AccessibleRole.Default;
                    item.Class = "RadMenuItem";
                    item.Owner = null;
                    // This placeholder text is overwritten a few lines below by the tab's own
                    // text.
                    item.Text = "Document";
                    item.TextImageRelation = TextImageRelation.ImageBeforeText;
                    item.ToolTipText = null;
                    item.Text = tabStripElement.Items[i].Text;

                    // The Tag links the menu item to its tab. item_Click casts it back to
                    // DockableTab, and tabItem_TextChanged matches on it by reference.
                    item.Tag = tabStripElement.Items[i];
                    dropDownButton.Items.Add(item);
                }
            }

            WireEvents();
        }

        void UnWireEvents()
        {
            for (int i = 0; i < this.dropDownButton.Items.Count; i++)
            {
                this.dropDownButton.Items[i].Click -= new EventHandler(item_Click);
            }

            for (int i = 0; i < tabStripElement.Items.Count; i++)
            {
                this.tabStripElement.Items[i].TextChanged -= new EventHandler(tabItem_TextChanged);
            }
        }

        void WireEvents()
        {
            for (int i = 0; i < this.dropDownButton.Items.Count; i++)
            {
                this.dropDownButton.Items[i].Click += new EventHandler(item_Click);
            }

            for (int i = 0; i < tabStripElement.Items.Count; i++)
            {
                this.tabStripElement.Items[i].TextChanged += new EventHandler(tabItem_TextChanged);
            }
        }

        /// <summary>
        /// Finds the menu item tagged with the renamed tab and copies the new text, so the menu
        /// follows tab renames without a full rebuild.
        /// </summary>
        void tabItem_TextChanged(object sender, EventArgs e)
        {
            TabItem tabItem = sender as TabItem;
            for (int i = 0; i < this.dropDownButton.Items.Count; i++)
            {
                if (this.dropDownButton.Items[i].Tag == tabItem)
                {
                    this.dropDownButton.Items[i].Text = tabItem.Text;
                    break;
                }
            }
        }
        
        /// <summary>
        /// beginReorder is set before activation, so that when the change reaches
        /// list_ActiveElementChanged, a tab lying past the strip's edge is moved to the front.
        /// </summary>
        void item_Click(object sender, EventArgs e)
        {
            this.beginReorder = true;
            ((DockableTab)(((RadMenuItem)sender).Tag)).Element.Activate();            
        }

        /// <summary>
        /// Raises the manager's DockTabChanging only for a user selection of a different tab while
        /// the manager processes events. Setting Cancel on those event args cancels the selection.
        /// </summary>
        void tabStripElement_TabSelecting(object sender, TabCancelEventArgs args)
        {
            if (this.processTabChanges && this.manager != null && ((DockingManager)this.manager).ProcessEvents)
            {
                DockableTab tab = (DockableTab)args.TabItem;
                if (tab != this.prevTab)
                {
                    DockTabChangingEventArgs e = new DockTabChangingEventArgs(tab);
                    ((DockingManager)this.manager).RaiseDockTabChanging(e);
                    args.Cancel = e.Cancel;
                }            
            }
           
        }

        /// <summary>
        /// For a user selection, this deactivates the previous tab's element, raises DockTabChanged
        /// when the tab differs, lays the new element out and activates it.
        /// </summary>
        private void TabStripElement_TabSelected(object sender, TabEventArgs args)
        {
            if (processTabChanges)
            {
                DockableTab tab = (DockableTab)args.TabItem;

                if (this.manager != null && ((DockingManager)this.manager).ProcessEvents)
                {
                    if (this.prevTab != null)
                    {
                        // The previous element gets a deactivation even when the same tab is
                        // selected again.
                        this.RaiseDeactivated(this.prevTab.Element, EventArgs.Empty);
                    }
                    if (tab != this.prevTab)
                    {
						((DockingManager)this.manager).RaiseDockTabChanged(new DockTabChangedEventArgs(tab));
                    }
                    // Computed before the layout, so Activate runs only when the tab's element is
                    // not already the list's active element. The site's layout is suspended around
                    // the layout and activation and resumed afterwards.
                    bool setActive = tab.Element != this.LayoutList.ActiveElement;
                    
                    ((DockSite)tab.Element.DockingSite).SuspendLayout();
                    if (tab.Element != null && tab.Element.DockingSite != null)
                    {
                        ((DockSite)tab.Element.DockingSite).SetExplicitLayout(tab.Element, PresenterClientBounds, true);
                    }
                    if (setActive)
					{
						tab.Element.Activate();
					}
                    
					((DockSite)tab.Element.DockingSite).ResumeLayout();
                }
            }            
        }
        /// <summary>
        /// Activates the presenter. A single left click then starts a deferred drag of the whole
        /// LayoutList, which is passed as the IDockable; a double click starts none.
        /// </summary>
        void captionElement_MouseDown(object sender, MouseEventArgs e)
        {
            this.Activate();
            if (e.Button == MouseButtons.Left && e.Clicks < 2)
            {
                InitiateDragDropOperation(list, false);
            }
        }

        /// <summary>
        /// Copies the list's Visible property to this element (Collapsed when hidden) and to the
        /// hosting control.
        /// </summary>
        void list_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visible")
            {
                if (list.Visible)
                {
                    this.Visibility = ElementVisibility.Visible;
                }
                else
                {
                    this.Visibility = ElementVisibility.Collapsed;
                }

                if (this.ElementTree != null)
                {
                    this.ElementTree.Control.Visible = list.Visible;
                }
            }
        }

        /// <summary>
        /// The Context array layout depends on the change type. Add and Remove carry the dockable
        /// at index 0, RemoveAt carries an index at 0, and Insert carries the index at 0 and the
        /// dockable at 1.
        /// </summary>
        void list_LayoutListChanged(object sender, LayoutListEventArgs e)
        {
            switch (e.LayoutListChangeType)
            {
                case LayoutListChangeType.Add:
                    // Duplicates are skipped, so the strip keeps at most one tab per element.
                    if (ContainsTab(e.Context[0] as IDockable) == false)
                    {
                        IDockable dockable = e.Context[0] as IDockable;
						this.TabStripElement.Items.Add(new DockableTab(dockable, dockable.Text, true));
                    }
                    break;
                case LayoutListChangeType.Insert:
                    // The new tab goes at the same index as in the list, which assumes the strip's
                    // tab order matches the list order.
                    if (ContainsTab(e.Context[1] as IDockable) == false)
                    {
						IDockable dockable = e.Context[1] as IDockable;
						this.TabStripElement.Items.Insert((int)e.Context[0], new DockableTab(dockable, dockable.Text, true));
                    }
                    break;
                case LayoutListChangeType.Remove:
                    if (this.ContainsTab(e.Context[0] as IDockable))
                    {
                        this.TabStripElement.Items.Remove(this.GetTabByElement(e.Context[0] as IDockable));
                    }
                    break;
                case LayoutListChangeType.RemoveAt:
                    // The list index is used directly as the tab index. A mismatch between tab
                    // order and list order removes the wrong tab or throws when the index is out
                    // of range.
                    this.TabStripElement.Items.RemoveAt((int)e.Context[0]);
                    break;
                case LayoutListChangeType.ActiveElement:
                    this.Activate();
                    break;
                case LayoutListChangeType.Clear:
                    ((ILayoutPresenter)this).Clear();
                    break;
            }
        }

        /// <summary>
        /// Selects and bolds the tab of the new active element, and restores the previous tab's
        /// font to regular.
        /// </summary>
        void list_ActiveElementChanged(object sender, LayoutListEventArgs e)
        {
            DockableTab tab = GetTabByElement(this.LayoutList.ActiveElement);
            // Without this, setting SelectedTab below would re-enter TabSelecting and TabSelected
            // and raise manager events for a change the list already made.
            processTabChanges = false;
            if (prevTab != null)
            {
                // The font is rebuilt from the old one, so family and size stay the same and only
                // the style changes.
                this.prevTab.Font = new Font(this.prevTab.Font, FontStyle.Regular);
            }
            if (tab != null)
            {
                this.tabStripElement.SelectedTab = tab;
                tab.Font = new Font(tab.Font, FontStyle.Bold);
                // Only after a drop-down click. A top or bottom strip moves the tab to index 0
                // when its right edge reaches the parent's right edge, for example a right edge of
                // 320 against 300. A left or right strip uses Y plus FullSize.Width against the
                // parent's bottom.
                if (this.beginReorder)
                {
                    if ((this.tabStripElement.TabsPosition == TabPositions.Top || this.tabStripElement.TabsPosition == TabPositions.Bottom) &&
                        tab.Bounds.Right >= this.tabStripElement.Parent.Bounds.Right)
                    {
                        this.tabStripElement.Items.Remove(tab);
                        this.tabStripElement.Items.Insert(0, tab);
                    }
                    else if ((this.tabStripElement.TabsPosition == TabPositions.Left ||
                        this.tabStripElement.TabsPosition == TabPositions.Right) &&
                        tab.Bounds.Y + tab.FullSize.Width >= this.tabStripElement.Parent.Bounds.Bottom)
                    {
                        this.tabStripElement.Items.Remove(tab);
                        this.tabStripElement.Items.Insert(0,tab);
                    }
                }
                this.prevTab = tab;
            }
            // optimize tab strip layout
            this.tabStripElement.Size = new System.Drawing.Size(this.tabStripElement.Size.Width - 1, this.tabStripElement.Size.Height);
            // Shrinking the width by one pixel and restoring it makes the strip lay out again with
            // the new selection and order.
            this.tabStripElement.Size = new System.Drawing.Size(this.tabStripElement.Size.Width + 1, this.tabStripElement.Size.Height);
            // Both flags are reset even when no tab matched the active element.
            this.beginReorder = false;
            processTabChanges = true;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Detaches every handler wired in CreateChildElements on the strip and close button, plus
        /// the list and manager subscriptions, before the base cleanup.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            this.tabStripElement.Items.ItemsChanged -= new ItemChangedDelegate(Items_ItemsChanged);
            this.tabStripElement.TabSelected -= new TabEventHandler(TabStripElement_TabSelected);
            this.tabStripElement.TabSelecting -=new TabCancelEventHandler(tabStripElement_TabSelecting);
            this.tabStripElement.MouseUp -= new MouseEventHandler(tabStripElement_MouseUp);

			this.closeButton.Click -= new EventHandler(closeButton_Click);

            if (list != null)
            {
                list.LayoutListChanged -= new LayoutListEventHandler(list_LayoutListChanged);
                list.ActiveElementChanged -= new LayoutListEventHandler(list_ActiveElementChanged);
                list.PropertyChanged -= new PropertyChangedEventHandler(list_PropertyChanged);
            }

            if (this.manager != null)
            {
                this.manager.DockingStateChanged -= new DockingChangedEventHandler(manager_DockingStateChanged);
            }

            base.DisposeManagedResources();
        }

		/// <summary>
		/// Builds the visual tree. Fill, border and a vertical layout panel go under the element.
		/// The panel holds the content primitive and a wrap panel around the command panel, and the
		/// command panel holds the caption row (tab strip, close button, drop-down) and a line.
		/// </summary>
		protected override void CreateChildElements()
        {
            base.MouseMove += new MouseEventHandler(DocumentPresenterElement_MouseMove);

            base.CreateChildElements();

            this.background = new FillPrimitive();
            this.background.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
			this.background.Class = "DockPresenterElementFill";
			this.Children.Add(background);

            this.border = new BorderPrimitive();
            this.border.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
            this.border.Class = "DockPresenterElementBorder";
			this.Children.Add(border);

            this.layoutPanel = new DockPresenterLayout();
            this.layoutPanel.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
            this.layoutPanel.Orientation = Orientation.Vertical;
            this.layoutPanel.EqualChildrenWidth = true;

            this.Children.Add(layoutPanel);

            // The bounds of this primitive are what PresenterClientBounds reports, so the
            // dockables are sized to the area it occupies.
            this.contentPrimitive = new DockContentPrimitive();
            this.contentPrimitive.ForeColor = Color.Transparent;
            this.contentPrimitive.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
            this.contentPrimitive.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.layoutPanel.Children.Add(contentPrimitive);

            //General holder
            this.commandPanel = new StripLayoutPanel();
            this.commandPanel.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.commandPanel.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.commandPanel.ForceElementsWidth = true;

            // The wrap panel forces the command panel to the presenter's width.
            ForceSizeLayoutPanel wrapPanel = new ForceSizeLayoutPanel();
            wrapPanel.ForceChildWidthToParent = true;
            wrapPanel.Children.Add(this.commandPanel);
            layoutPanel.Children.Add(wrapPanel);

            this.actionPanel = new CaptionLayout();
            this.actionPanel.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.actionPanel.Alignment = ContentAlignment.TopLeft;
            this.commandPanel.Children.Add(this.actionPanel);

            this.line = new LinePrimitive();
            this.line.Alignment = ContentAlignment.BottomLeft;
            this.line.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.line.LineWidth = 3;
            // MinSize keeps the line at least 3 pixels tall, its line width, when the layout would
            // squeeze it.
            this.line.MinSize = new Size(0, this.line.LineWidth);
            this.commandPanel.Children.Add(this.line);

            this.tabStripElement = new DockingTabStripElement();
            this.tabStripElement.ClipDrawing = true;
            this.tabStripElement.AllowDragingInDocking = true;
            this.tabStripElement.IsUsedInDocking = true;
            this.tabStripElement.Margin = new Padding(4, 4, 4, 0);
            // The strip's own content area is collapsed. Documents are shown in the content
            // primitive's area, not inside the tab strip.
            this.tabStripElement.TabContent.Visibility = ElementVisibility.Collapsed;
            this.tabStripElement.Alignment = ContentAlignment.TopLeft;
            this.tabStripElement.TabsPosition = TabPositions.Top;
			this.tabStripElement.Items.ItemsChanged += new ItemChangedDelegate(Items_ItemsChanged);
			this.tabStripElement.TabSelected += new TabEventHandler(TabStripElement_TabSelected);
            this.tabStripElement.TabSelecting += new TabCancelEventHandler(tabStripElement_TabSelecting);
            this.tabStripElement.MouseUp += new MouseEventHandler(tabStripElement_MouseUp);
            this.tabStripElement.ItemsOffset = 3;
            this.tabStripElement.AllowDragDrop = true;
            // With the overflow button off, the drop-down button gives access to all visible tabs.
            this.tabStripElement.ShowOverFlowButton = false;            
            this.actionPanel.Children.Add(tabStripElement);

			this.closeButton = new CaptionButton();
            this.closeButton.Alignment = ContentAlignment.MiddleRight;
            this.closeButton.Margin = new Padding(0, 0, 4, 0);
            this.closeButton.Class = "DockPresenterCaptionButtonClose";
            this.closeButton.ClickMode = ClickMode.Release;
			this.closeButton.Click += new EventHandler(closeButton_Click);
            this.actionPanel.Children.Add(closeButton);

            this.dropDownButton = new RadDropDownButtonElement();
            this.dropDownButton.Alignment = ContentAlignment.MiddleRight;
            this.dropDownButton.Margin = new Padding(10, 0, 4, 0);
            this.dropDownButton.ImageAlignment = ContentAlignment.MiddleRight;
            this.dropDownButton.ShowArrow = true;
            this.dropDownButton.Class = "DockPresenterCaptionDropDown";
            this.dropDownButton.DisplayStyle = DisplayStyle.Text;
            this.dropDownButton.Text = "";
            this.actionPanel.Children.Add(this.dropDownButton);            
        }

        #endregion

        /// <summary>
        /// Linear search by reference on Element. The foreach casts each item to DockableTab, so
        /// the strip must hold only DockableTab items, and a null element matches a tab whose
        /// Element is null.
        /// </summary>
        internal DockableTab GetTabByElement(IDockable element)
		{
            foreach (DockableTab tab in TabStripElement.Items)
            {
                if (tab.Element == element)
                {
                    return tab;
                }
            }
            return null;
		}

        #region Internal

        /// <summary>
        /// Iterates the list passed in. TabbedDocument and Docked elements get visible tabs and a
        /// visible layout, while any other state collapses the tab and lays the element out hidden.
        /// For example, the states Docked, Hidden and TabbedDocument give dockedCount 2.
        /// </summary>
        internal void Perform(LayoutList list, bool processDrag)
        {
            int dockedCount = 0;
            
            for (int i = 0; i < list.Count; i++)
            {
                DockableTab tab = this.GetTabByElement(list[i]);
                if (list[i].DockState != DockState.TabbedDocument && list[i].DockState != DockState.Docked)
                {
                    if (tab != null)
                    {
                        tab.Visibility = ElementVisibility.Collapsed;
                    }
                    ((DockSite)list[i].DockingSite).SetExplicitLayout(list[i], PresenterClientBounds, false);
                }
                else
                {
                    dockedCount++;
                    if (tab != null)
                    {
                        tab.Visibility = ElementVisibility.Visible;
                    }
					((DockSite)list[i].DockingSite).SetExplicitLayout(list[i], PresenterClientBounds, true);
                }
            }
            if(processDrag) 
            {
                // In-strip tab dragging is allowed only when more than one document is shown; with
                // one visible tab there is nothing to reorder.
                tabStripElement.AllowDragingInDocking = dockedCount > 1;
            }

            if (dockedCount == 0)
            {
                // With no shown element, the bound list's active element is cleared and the
                // caption row is hidden but still keeps its space.
                this.list.ActiveElement = null;

                this.commandPanel.Visibility = ElementVisibility.Hidden;
            }
            else
            {
                this.commandPanel.Visibility = ElementVisibility.Visible;
            }

            DockingManager dockManager = manager as DockingManager;
            if (dockManager != null)
            {
                // The close button and drop-down visibility follow the manager's TDI settings and
                // are updated only when the manager is a DockingManager.
                this.closeButton.Visibility = dockManager.TdiCloseButtonVisible ? ElementVisibility.Visible : ElementVisibility.Collapsed;
                this.dropDownButton.Visibility=dockManager.TdiActiveMenuVisible ? ElementVisibility.Visible : ElementVisibility.Collapsed;
            }

            this.EnsureActive();

            // Only a DockWindow with a non-empty ToolTipText sets the hosting control's tooltip.
            // In any other case the tooltip set earlier is left unchanged.
            if (list.ActiveElement is DockWindow && !string.IsNullOrEmpty(((DockWindow)list.ActiveElement).ToolTipText))
            {
                ((DockingManager)list.ActiveElement.DockManager).ToolTip.SetToolTip(this.ElementTree.Control, 
                    ((DockWindow)list.ActiveElement).ToolTipText);
            }
        }

		/// <summary>
		/// Rebinds the event handlers only when a different list is passed, then recomputes tab
		/// visibility. Always returns true.
		/// </summary>
		internal bool Refresh(LayoutList list)
        {
			if (this.list != list)
            {
                if (this.list != null)
                {
                    this.list.LayoutListChanged -= new LayoutListEventHandler(list_LayoutListChanged);
                    this.list.ActiveElementChanged -= new LayoutListEventHandler(list_ActiveElementChanged);
                    this.list.PropertyChanged -= new PropertyChangedEventHandler(list_PropertyChanged);
                }

				// The new list must not be null, because it is dereferenced right after the
				// assignment.
				this.list = list;
				this.list.LayoutListChanged += new LayoutListEventHandler(list_LayoutListChanged);
				this.list.ActiveElementChanged += new LayoutListEventHandler(list_ActiveElementChanged);
				this.list.PropertyChanged += new PropertyChangedEventHandler(list_PropertyChanged);
            }

            if (this.list.Count > 0)
            {
                // Unlike Perform, only Docked counts as visible here. Each Docked tab is assigned
                // as the active element, so the last one wins: with A Docked, B Hidden and C
                // Docked, C ends up active.
                for (int i = 0; i < this.TabStripElement.Items.Count; i++)
                {
                    if (((DockableTab)this.TabStripElement.Items[i]).Element.DockState != DockState.Docked)
                    {
                        this.TabStripElement.Items[i].Visibility = ElementVisibility.Collapsed;
                    }
                    else
                    {
                        this.TabStripElement.Items[i].Visibility = ElementVisibility.Visible;
                        this.list.ActiveElement = ((DockableTab)this.TabStripElement.Items[i]).Element;
                    }
                }
                // When no tab was Docked and no active element was set before, the first list
                // element is activated.
                if (this.list.ActiveElement == null)
                {
                    this.list[0].Activate();
                }
            }

            return true;
        }

        /// <summary>
        /// Runs only when the last activated dockable is hidden. It scans the layout list for the
        /// first element in TabbedDocument state and looks up that element's tab.
        /// </summary>
        void EnsureActive()
        {
            if (this.active != null && this.active.DockState == DockState.Hidden)
            {
                int i = 0;
                for (; i < this.LayoutList.Count && this.LayoutList[i].DockState != DockState.TabbedDocument; i++) ;
                if (i < this.LayoutList.Count)
                {
                    DockableTab tab = GetTabByElement(this.LayoutList[i]);
                }
            }
        }

        internal bool ContainsTab(IDockable element)
        {
            if (GetTabByElement(element) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a drag through the manager's DragManager, but only outside design mode, with a
        /// manager that allows dragging, a docking site set and a dockable that is IDraggable.
        /// immediateDrag is true from a tab drag and false from a caption press.
        /// </summary>
        internal void InitiateDragDropOperation(IDockable dockable, bool immediateDrag)
        {
            //Inits the Dragging Sequence
            if (this.DesignMode || this.manager == null || !this.manager.AllowDrag || this.site == null ||
                !(dockable is IDraggable))
            {
                return;
            }

            ((DragManager)this.manager.DragManager).BeginDrag(Control.MousePosition, dockable as IDraggable, immediateDrag);
        }
        #endregion
        #region Explicit interface implemenation

        /// <summary>
        /// Unsubscribes from the list and manager, empties the strip and drops the list. Always
        /// returns true, and Initialize must run again to rebind.
        /// </summary>
        bool ILayoutPresenter.Clear()
        {
            if (list != null)
            {
                list.LayoutListChanged -= new LayoutListEventHandler(list_LayoutListChanged);
                list.ActiveElementChanged -= new LayoutListEventHandler(list_ActiveElementChanged);
                list.PropertyChanged -= new PropertyChangedEventHandler(list_PropertyChanged);
            }

            if (this.manager != null)
            {
                this.manager.DockingStateChanged -= new DockingChangedEventHandler(manager_DockingStateChanged);
            }

            this.TabStripElement.Items.Clear();
            this.TabStripElement.SelectedTab = null;
            this.list = null;

            return true;
        }

        public LayoutList LayoutList
        {
            get { return this.list; }
            // The setter only stores the list. It neither subscribes to its events nor builds
            // tabs, which Initialize and Refresh do.
            set { this.list = value; }
        }

        public object LayoutPresenterSite
        {
            get
            {
                // The parent of the hosting control, or null while the element is not in a tree.
                return this.ElementTree == null ? null : this.ElementTree.Control.Parent;
            }
        }

        #endregion

        #region ILayoutPresenter Members

        /// <summary>
        /// Stores the list without subscribing to events or creating tabs.
        /// </summary>
        internal void AutoHideInitialize(LayoutList list)
        {
            this.list = list;
        }

        /// <summary>
        /// Returns false and does nothing when the same list is passed again. Otherwise it moves
        /// the event subscriptions to the new list, adds a tab for every element whatever its
        /// state, activates the first element if none is active, deactivates the site and activates
        /// this presenter.
        /// </summary>
        public bool Initialize(LayoutList list)
        {
            if (this.list == list)
            {
                return false;
            }
            if (this.list != null)
            {
                this.list.LayoutListChanged -= new LayoutListEventHandler(list_LayoutListChanged);
                this.list.ActiveElementChanged -= new LayoutListEventHandler(list_ActiveElementChanged);
                this.list.PropertyChanged -= new PropertyChangedEventHandler(list_PropertyChanged);
            }
            this.list = list;

            if (this.list != null)
            {
                this.list.LayoutListChanged += new LayoutListEventHandler(list_LayoutListChanged);
                this.list.ActiveElementChanged += new LayoutListEventHandler(list_ActiveElementChanged);
                this.list.PropertyChanged += new PropertyChangedEventHandler(list_PropertyChanged);
            }

            if (this.manager != null)
            {
                this.manager.DockingStateChanged += new DockingChangedEventHandler(manager_DockingStateChanged);
            }

            if (this.list != null && this.list.Count > 0)
            {
                foreach (IDockable dockable in this.list)
                {
					this.TabStripElement.Items.Add(new DockableTab(dockable, dockable.Text, true));
                }
                if (this.list.ActiveElement == null)
                {
                    this.list[0].Activate();
                }
            }
            if (this.site != null)
            {
                ((DockSite)this.site).Deactivate((ILayoutPresenter)null, true);
            }
            this.Activate();            

            return true;
        }
        #endregion

        #region ISupportDockingInternal Members

        /// <summary>
        /// Reacts only when the sender is a dockable in the bound list, not a LayoutList, and the
        /// new state is not Default. Docked shows the tab and the element, and any other state,
        /// TabbedDocument included, collapses and hides them.
        /// </summary>
        void manager_DockingStateChanged(object sender, DockingChangedEventArgs e)
		{
			LayoutList senderList = sender as LayoutList;
			IDockable dockable = sender as IDockable;
			if (this.list != null && senderList == null && dockable != null && (e.DockState != DockState.Default && this.list.Contains(dockable)))
			{
				DockableTab tab = GetTabByElement(dockable);
				if (e.DockState != DockState.Docked)
				{
					if (tab != null)
					{
						tab.Visibility = ElementVisibility.Collapsed;
					}
					((DockSite)dockable.DockingSite).SetExplicitLayout(dockable, PresenterClientBounds, false);
				}
				else
				{
					if (tab != null)
					{
						tab.Visibility = ElementVisibility.Visible;
					}
					((DockSite)dockable.DockingSite).SetExplicitLayout(dockable, PresenterClientBounds, true);
				}
				// Called directly with null arguments, which the rebuild ignores, to refresh the
				// drop-down menu after a tab's visibility changed.
				Items_ItemsChanged(null, null, ItemsChangeOperation.Set);
			}
		}

        public void SetDockManager(IDockManager manager)
        {
            this.manager = manager;
        }

        public void SetDockingSite(IDockingSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// The state is accepted and ignored.
        /// </summary>
        public void SetState(DockState state)
        {
        }

        /// <summary>
        /// The identifier is accepted and ignored.
        /// </summary>
        public void SetGuid(string guid)
        {
        }

        /// <summary>
        /// Forwards activation to the sender when it takes part in docking, then records it as the
        /// active element. A repeat call for the same element while the presenter is active is
        /// skipped.
        /// </summary>
        public void RaiseActivated(object sender, EventArgs e)
        {
			if (this.active != sender || this.IsActive == false)
			{
				ISupportDockingInternal supportDock = sender as ISupportDockingInternal;
				if (supportDock != null)
				{
					supportDock.RaiseActivated(supportDock, e);
				}
				this.active = sender as IDockable;
			}
        }

        /// <summary>
        /// Always forwards to a sender that takes part in docking and leaves the recorded active
        /// element unchanged.
        /// </summary>
        public void RaiseDeactivated(object sender, EventArgs e)
        {
			ISupportDockingInternal supportDock = sender as ISupportDockingInternal;
			if (supportDock != null)
			{
				supportDock.RaiseDeactivated(supportDock, e);
			}
        }

        /// <summary>
        /// Always returns false, whatever the arguments.
        /// </summary>
        public bool RaiseClosing(object sender, CancelEventArgs e)
        {
            return false;
        }

        public void RaiseClosed(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
