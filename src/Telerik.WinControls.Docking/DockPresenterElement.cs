/*
 * Shows a LayoutList of dockables as one docked pane, stacked as a caption, a content area and a
 * bottom tab strip with one DockableTab per dockable. Initialize or Refresh binds the element to a
 * list and subscribes to its events. It then builds or updates the tabs and caption, calls the
 * DockSite's Deactivate and activates this presenter. Later list events keep the tabs in step with
 * the list. A tab selection raises the DockingManager's tab-changing and tab-changed events, makes
 * the tab's element active and asks the DockSite to place it inside PresenterClientBounds. Perform
 * and AutoHideInitialize copy caption, tab strip and button settings from an active
 * IToolWindowLayoutController.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Themes;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.Docking
{
    public class DockPresenterElement : RadItem, ISupportDockingInternal, ILayoutPresenter
    {
        /// <summary>
        /// The presented list. It stays null until Initialize, Refresh, AutoHideInitialize or the
        /// LayoutList setter assigns it, and Clear resets it to null. Only Initialize and Refresh
        /// subscribe to its events.
        /// </summary>
        LayoutList list;
        DockPresenterCaptionElement captionElement;

        DockingTabStripElement tabStripElement;
        
        FillPrimitive background;
        BorderPrimitive border;
        /// <summary>
        /// Marks the content area. Its position and size are what PresenterClientBounds reports to
        /// the DockSite for laying out dockables.
        /// </summary>
        DockContentPrimitive contentPrimitive;
        DockPresenterLayout layoutPanel;

        /// <summary>
        /// Stored by SetDockManager. Tab and tooltip code casts it to DockingManager, so it must be
        /// one wherever those paths run.
        /// </summary>
        IDockManager manager;
        /// <summary>
        /// Stored by SetDockingSite. Refresh and Initialize cast it to DockSite before calling
        /// Deactivate.
        /// </summary>
        IDockingSite site;
        bool isActive;
        /// <summary>
        /// Tab whose element was the list's active element after the last processed TabSelected. It
        /// is compared with new selections to decide whether the changing and changed events are
        /// raised.
        /// </summary>
        DockableTab prevTab;
        /// <summary>
        /// Last element that RaiseActivated forwarded to. It suppresses repeated Activated events
        /// for the same element while the presenter stays active.
        /// </summary>
        IDockable active;

        /// <summary>
        /// Initializes a new DockPresenterElement instance.
        /// </summary>
        public DockPresenterElement()
        {
        }

        /// <summary>
        /// Binds to the list at once, so tabs and caption are built and the presenter is activated
        /// during construction.
        /// </summary>
        public DockPresenterElement(LayoutList list)
        {
            this.Initialize(list);
        }

        /// <summary>
        /// Method for releasing resources
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // Each removal builds a delegate from the same method and target as when it was added,
            // which C# treats as equal, so the matching handler is detached. The handlers are
            // detached from the caption and tab strip, and from the list and manager when they
            // exist, so their events stop calling into a disposed element.
            this.captionElement.MouseDown -= new MouseEventHandler(captionElement_MouseDown);

            tabStripElement.TabClicked -= new TabEventHandler(TabStripElement_TabClicked);
            tabStripElement.TabSelected -= new TabEventHandler(TabStripElement_TabSelected);
            tabStripElement.TabSelecting -= new TabCancelEventHandler(tabStripElement_TabSelecting);

            if (this.list != null)
            {
                this.list.LayoutListChanged -= new LayoutListEventHandler(list_LayoutListChanged);
                this.list.ActiveElementChanged -= new LayoutListEventHandler(list_ActiveElementChanged);
                this.list.PropertyChanged -= new PropertyChangedEventHandler(list_PropertyChanged);
            }

            if (this.manager != null)
            {
                this.manager.DockingStateChanged -= new DockingChangedEventHandler(manager_DockingStateChanged);
            }

            base.DisposeManagedResources();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // With no list there is no active element to drag.
            if (this.list == null)
                return;

            if (e.Button == MouseButtons.Left && this.tabStripElement.IsDragging)
            {
                // Control.MousePosition is in screen coordinates, so it is converted into the tab
                // strip's space before the bounds test.
                Point p = this.tabStripElement.PointFromScreen(Control.MousePosition);

                // continue only if mouse exited tabstrip
                if (!this.tabStripElement.BoundingRectangle.Contains(p))
                {
                    // Inside the strip nothing happens here. Once a held-left drag leaves the
                    // strip, the list's active element starts an immediate docking drag.
                    this.InitiateDragDropOperation(this.list.ActiveElement, true);
                }
            }
        }

        /// <summary>
        /// The background fill and border stretch over the whole element. The vertical layout panel
        /// stacks the caption, content primitive and tab strip in the order they are added, so
        /// changing the Add order changes the on-screen order.
        /// </summary>
        protected override void CreateChildElements()
        {
            base.CreateChildElements();

            background = new FillPrimitive();
            background.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            background.Class = "DockPresenterElementFill";
            this.Children.Add(background);

            border = new BorderPrimitive();
            border.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            border.Class = "DockPresenterElementBorder";
            this.Children.Add(border);

            layoutPanel = new DockPresenterLayout();

            layoutPanel.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            layoutPanel.Orientation = Orientation.Vertical;
            layoutPanel.EqualChildrenWidth = true;

            this.Children.Add(layoutPanel);

            captionElement = new DockPresenterCaptionElement(this);
            captionElement.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;

            captionElement.MouseDown += new MouseEventHandler(captionElement_MouseDown);

            layoutPanel.Children.Add(captionElement);

            captionElement.ClickMode = ClickMode.Press;

            contentPrimitive = new DockContentPrimitive();
            contentPrimitive.ForeColor = Color.Transparent;

            contentPrimitive.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;

            layoutPanel.Children.Add(contentPrimitive);

            tabStripElement = new DockingTabStripElement();
            tabStripElement.AllowDragingInDocking = true;
            tabStripElement.IsUsedInDocking = true;
            // Only tab headers are shown, because each dockable is laid out by the DockSite in the
            // content area and not inside the tab strip.
            tabStripElement.TabContent.Visibility = ElementVisibility.Collapsed;
            tabStripElement.Alignment = ContentAlignment.BottomCenter;

            // Tabs sit under the content, matching the panel order in which the strip is added
            // last.
            tabStripElement.TabsPosition = TabPositions.Bottom;

            tabStripElement.TabClicked += new TabEventHandler(TabStripElement_TabClicked);
            tabStripElement.TabSelected += new TabEventHandler(TabStripElement_TabSelected);
            tabStripElement.TabSelecting += new TabCancelEventHandler(tabStripElement_TabSelecting);

            tabStripElement.ItemsOffset = 5;

            tabStripElement.FitToAvailableWidth = true;
            tabStripElement.AllowDragDrop = true;
            tabStripElement.ShowOverFlowButton = false;

            layoutPanel.Children.Add(tabStripElement);

            tabStripElement.ShrinkMode = true;
        }

        /// <summary>
        /// Any press on the caption activates the presenter. Only a single left press, with Clicks
        /// below 2, starts a non-immediate drag of the whole list, so a double-click never begins a
        /// drag.
        /// </summary>
        void captionElement_MouseDown(object sender, MouseEventArgs e)
        {
            this.Activate();

            if (e.Button == MouseButtons.Left && e.Clicks < 2)
            {
                this.InitiateDragDropOperation(this.list, false);
            }
        }

        /// <summary>
        /// Exposed as the base RadTabStripElement, although the instance is a
        /// DockingTabStripElement.
        /// </summary>
        [Browsable(false)]
        public RadTabStripElement TabStripElement
        {
            get
            {
                return tabStripElement;
            }
        }

        [Browsable(false)]
        public DockPresenterCaptionElement CaptionElement
        {
            get
            {
                return captionElement;
            }
        }

        /// <summary>
        /// Consumers use it to measure the content area, as PresenterClientBounds and
        /// PresenterClientRectangle do.
        /// </summary>
        [Browsable(false)]
        internal DockContentPrimitive ContentPrimitive
        {
            get
            {
                return contentPrimitive;
            }
        }

        /// <summary>
        /// Gets or sets whether the caption is visible or not.
        /// </summary>
        /// <remarks>Default value is true.</remarks>		
        [DefaultValue(true)]
        public bool CaptionVisible
        {
            get
            {
                return this.CaptionElement.Visibility == ElementVisibility.Visible;
            }
            set
            {
                // Only a real change re-lays out the active element, because the content area
                // grows or shrinks with the caption.
                bool changed = false;

                if (value && this.CaptionElement.Visibility != ElementVisibility.Visible)
                {
                    this.CaptionElement.Visibility = ElementVisibility.Visible;
                    changed = true;
                }
                else if (!value && this.CaptionElement.Visibility != ElementVisibility.Collapsed)
                {
                    this.CaptionElement.Visibility = ElementVisibility.Collapsed;
                    changed = true;
                }

                if (changed && this.list != null && this.list.ActiveElement != null)
                {
                    this.InitializePresenter(this.list.ActiveElement);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the tab strip is visible or not.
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
                // Hiding is ignored while the strip holds two or more items. For example, with
                // three tabs, setting false leaves the strip visible. Unlike CaptionVisible, the
                // presenter is re-laid out on every set, whether or not anything changed.
                if (value)
                {
                    this.TabStripElement.Visibility = ElementVisibility.Visible;
                }
                else if (tabStripElement.Items.Count < 2)
                {
                    this.TabStripElement.Visibility = ElementVisibility.Collapsed;
                }

                if (this.list != null && this.list.ActiveElement != null)
                {
                    this.InitializePresenter(this.list.ActiveElement);
                }
            }
        }

        void list_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Mirrors the list's Visible on this element and, when the element is hosted, on the
            // hosting control too.
            if (e.PropertyName == "Visible")
            {
                if (this.list.Visible)
                {
                    this.Visibility = ElementVisibility.Visible;
                }
                else
                {
                    this.Visibility = ElementVisibility.Collapsed;
                }

                if (this.ElementTree != null)
                {
                    this.ElementTree.Control.Visible = this.list.Visible;
                }
            }
        }

        void list_LayoutListChanged(object sender, LayoutListEventArgs e)
        {
            // Keeps the tabs in step with the list. For Add and Remove, Context[0] is the
            // dockable. For Insert, Context[0] is the index and Context[1] the dockable. For
            // RemoveAt, Context[0] is the index. The ContainsTab checks stop duplicate tabs and
            // removals of missing ones.
            switch (e.LayoutListChangeType)
            {
                case LayoutListChangeType.Add:
                    if (!this.ContainsTab(e.Context[0] as IDockable))
                        this.tabStripElement.Items.Add(new DockableTab(e.Context[0] as IDockable));
                    break;

                case LayoutListChangeType.Insert:
                    if (!this.ContainsTab(e.Context[1] as IDockable))
                        this.tabStripElement.Items.Insert((int)e.Context[0], new DockableTab(e.Context[1] as IDockable));
                    break;

                case LayoutListChangeType.Remove:
                    if (this.ContainsTab(e.Context[0] as IDockable))
                        this.tabStripElement.Items.Remove(this.GetTabByElement(e.Context[0] as IDockable));
                    break;

                case LayoutListChangeType.RemoveAt:
                    // Removes by position, so this relies on tab order matching list order.
                    tabStripElement.Items.RemoveAt((int)e.Context[0]);
                    break;

                case LayoutListChangeType.ActiveElement:
                    this.Activate();
                    break;

                case LayoutListChangeType.Clear:
                    // Clear also detaches this presenter from the list's events, so it stops
                    // following the list until it is bound again.
                    this.Clear();
                    break;

                case LayoutListChangeType.AddRange:
                    // Ranged additions create no tabs here. Tabs for them come only from
                    // InitializeTabs.
                    break;
            }
        }

        void list_ActiveElementChanged(object sender, LayoutListEventArgs e)
        {
            // Context[0] holds the new active dockable. Its DockingSite is read without a null
            // check on the dockable, so the event must carry one.
            IDockable dockable = e.Context[0] as IDockable;

            this.InitializeCaption(dockable);
            this.SetSelectedTab(dockable);

            if (dockable.DockingSite != null)
                ((DockSite)dockable.DockingSite).PerformLayout();
        }

        /// <summary>
        /// Selects the tab that wraps the element, and assigns SelectedTab only when that tab is
        /// not already selected. If no tab wraps the element, the selection is left unchanged.
        /// </summary>
        internal void SetSelectedTab(IDockable element)
        {
            foreach (DockableTab tab in this.TabStripElement.Items)
            {
                if (tab.Element == element)
                {
                    if (this.TabStripElement.SelectedTab != tab)
                        this.TabStripElement.SelectedTab = tab;

                    break;
                }
            }
        }

        internal bool ContainsTab(IDockable element)
        {
            return this.GetTabByElement(element) != null;
        }

        /// <summary>
        /// Linear search by reference that returns null when no tab matches. Every item is cast to
        /// DockableTab, so the strip must hold only DockableTab items.
        /// </summary>
        internal DockableTab GetTabByElement(IDockable element)
        {
            foreach (DockableTab tab in this.TabStripElement.Items)
            {
                if (tab.Element == element)
                    return tab;
            }
            return null;
        }

        /// <summary>
        /// Rebinds to the list, moving the event subscriptions only when it differs from the
        /// current one, then re-evaluates existing tabs without creating any. The list must be
        /// non-null, because its Count is read unconditionally. The method always returns true.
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

                this.list = list;

                this.list.LayoutListChanged += new LayoutListEventHandler(list_LayoutListChanged);
                this.list.ActiveElementChanged += new LayoutListEventHandler(list_ActiveElementChanged);
                this.list.PropertyChanged += new PropertyChangedEventHandler(list_PropertyChanged);
            }

            if (this.list.Count > 0)
            {

                for (int i = 0; i < TabStripElement.Items.Count; i++)
                {
                    // Example: tabs A, B and C where only A is neither Docked nor Floating, and A
                    // is active. A is collapsed. B is shown and becomes active because A is
                    // hidden. C is shown, and B stays active.
                    if (((DockableTab)TabStripElement.Items[i]).Element.DockState != DockState.Docked &&
                        ((DockableTab)TabStripElement.Items[i]).Element.DockState != DockState.Floating)
                    {
                        TabStripElement.Items[i].Visibility = ElementVisibility.Collapsed;
                    }
                    else
                    {
                        TabStripElement.Items[i].Visibility = ElementVisibility.Visible;
                        if (this.list.ActiveElement == null || (this.list.ActiveElement.DockState != DockState.Docked && this.list.ActiveElement.DockState != DockState.Floating))
                            this.list.ActiveElement = ((DockableTab)TabStripElement.Items[i]).Element;
                    }
                }

                // Clearing first makes the following assignment differ from the current selection,
                // so SetSelectedTab re-selects the active element's tab.
                this.tabStripElement.SelectedTab = null;

                if (this.list.ActiveElement != null)
                {
                    this.SetSelectedTab(this.list.ActiveElement);
                }
                else
                {
                    // Reached when no tab was shown, or none existed, so the first list item
                    // becomes active.
                    this.list.ActiveElement = this.list[0];
                    this.SetSelectedTab(this.list[0]);
                }
            }

            this.InitializeCaption();

            if (this.site != null)
            {
                ((DockSite)this.site).Deactivate((ILayoutPresenter)null, true);
            }

            this.Activate();

            return true;
        }

        /// <summary>
        /// Adds one tab per dockable without checking for existing tabs, so callers use it on a
        /// strip that does not yet hold them. Returns false when the list is null or empty. Unlike
        /// Refresh, it falls back to list[0] for the selection only and leaves ActiveElement
        /// unchanged.
        /// </summary>
        public bool InitializeTabs()
        {
            if (this.list != null && list.Count > 0)
            {
                foreach (IDockable dockable in this.list)
                {
                    this.TabStripElement.Items.Add(new DockableTab(dockable));
                }

                this.tabStripElement.SelectedTab = null;

                if (this.list.ActiveElement != null)
                {
                    this.SetSelectedTab(this.list.ActiveElement);
                }
                else
                {
                    this.SetSelectedTab(this.list[0]);
                }

                return true;
            }
            return false;
        }

        internal bool InitializeCaption()
        {
            if (list != null && list.ActiveElement != null)
            {
                return this.InitializeCaption(list.ActiveElement);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the caption text actually changed. A null dockable or identical
        /// text returns false.
        /// </summary>
        internal bool InitializeCaption(IDockable dockable)
        {
            if (dockable != null && CaptionElement.Text != dockable.Text)
            {
                CaptionElement.Text = dockable.Text;
                
                return true;
            }
            return false;
        }

        internal bool InitializeTab()
        {
            if (this.list != null && this.list.ActiveElement != null)
            {
                return this.InitializeTab(this.list.ActiveElement);
            }
            return false;
        }

        /// <summary>
        /// Copies the dockable's text to its tab and returns true only when the tab exists and its
        /// text differed.
        /// </summary>
        internal bool InitializeTab(IDockable dockable)
        {
            DockableTab tab = this.GetTabByElement(dockable);
            if (tab != null && tab.Text != dockable.Text)
            {
                tab.Text = dockable.Text;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when no list is bound.
        /// </summary>
        internal void InitializeListActiveElement(IDockable dockable)
        {
            if (this.list != null)
            {
                this.list.ActiveElement = dockable;
            }
        }

        /// <summary>
        /// Places a single dockable in the content area, as opposed to InitializePresenter, which
        /// lays out the whole list.
        /// </summary>
        internal void InitializeActiveElement(IDockable dockable)
        {
            if (dockable != null && dockable.DockingSite != null)
            {
                ((DockSite)dockable.DockingSite).SetExplicitLayout(dockable, this.PresenterClientBounds, true/*requireLayout*/);
            }
        }

        /// <summary>
        /// The dockable is used only to reach its DockSite. What gets laid out is this presenter's
        /// whole LayoutList within PresenterClientBounds.
        /// </summary>
        internal void InitializePresenter(IDockable dockable)
        {
            if (dockable != null && dockable.DockingSite != null)
            {
                ((DockSite)dockable.DockingSite).SetExplicitLayout(this.LayoutList, PresenterClientBounds);
            }
        }

        /// <summary>
        /// Starts a drag only outside design mode, with a manager that allows dragging, a site
        /// assigned and an IDraggable dockable. immediateDrag is true for tabs dragged out of the
        /// strip and false for caption presses.
        /// </summary>
        internal void InitiateDragDropOperation(IDockable dockable, bool immediateDrag)
        {
            if (!this.DesignMode && manager != null && manager.AllowDrag && site != null)
            {
                if (dockable is IDraggable)
                {
                    manager.DragManager.BeginDrag(Control.MousePosition, dockable as IDraggable, this, immediateDrag);
                }
            }
        }

        void TabStripElement_TabClicked(object sender, TabEventArgs args)
        {
            this.Activate();
        }

        /// <summary>
        /// Lets DockingManager listeners veto a tab change. DockTabChanging is raised only when the
        /// manager is processing events and the tab differs from prevTab, and the listener's Cancel
        /// is copied back to the tab strip.
        /// </summary>
        void tabStripElement_TabSelecting(object sender, TabCancelEventArgs args)
        {
            if (this.manager != null && ((DockingManager)this.manager).ProcessEvents)
            {
                DockableTab newTab = (DockableTab)args.TabItem;

                if (newTab != this.prevTab)
                {
                    DockTabChangingEventArgs e = new DockTabChangingEventArgs(newTab);

                    ((DockingManager)this.manager).RaiseDockTabChanging(e);
                    args.Cancel = e.Cancel;
                }
            }
        }

        void TabStripElement_TabSelected(object sender, TabEventArgs args)
        {
            DockableTab tab = (DockableTab)args.TabItem;

            // When the manager is absent or not processing events, nothing below runs, and prevTab
            // keeps its old value.
            if (this.manager != null && ((DockingManager)this.manager).ProcessEvents)
            {
                if (this.prevTab != null)
                {
                    // The previously selected tab's element is deactivated even when the same tab
                    // is selected again.
                    this.RaiseDeactivated(this.prevTab.Element, new EventArgs());
                }

                if (tab != this.prevTab)
                {
                    ((DockingManager)this.manager).RaiseDockTabChanged(new DockTabChangedEventArgs(tab));
                }

                // Captured before layout, so it records whether the tab's element was already the
                // list's active element, in which case Activate is not called again.
                bool activate = (tab.Element != this.LayoutList.ActiveElement);

                this.InitializeActiveElement(tab.Element);

                if (activate)
                {
                    tab.Element.Activate();
                }

                // Taken from the list's active element rather than from the selected tab, so it
                // follows whatever became active.
                this.prevTab = this.GetTabByElement(this.LayoutList.ActiveElement);
            }
        }

        /// <summary>
        /// Sets manager
        /// </summary>
        /// <param name="manager">IDockManager</param>
        public void SetDockManager(IDockManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Sets a dock site 
        /// </summary>
        /// <param name="site">IDockingSite</param>
        public void SetDockingSite(IDockingSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Gets or Sets layout list
        /// </summary>
        public LayoutList LayoutList
        {
            get
            {
                return this.list;
            }
            // Assigns the list without moving any event subscriptions, unlike Initialize and
            // Refresh.
            set
            {
                this.list = value;
            }
        }

        /// <summary>
        /// Gets a container
        /// </summary>
        public object LayoutPresenterSite
        {
            get
            {
                // Returns the parent of the hosting control, or null when the element is not in a
                // tree.
                if (this.ElementTree != null)
                {
                    return this.ElementTree.Control.Parent;
                }

                return null;
            }
        }

        /// <summary>
        /// Clear control
        /// </summary>
        public bool Clear()
        {
            // After this, the list is null, so methods guarded on it do nothing until Initialize
            // or Refresh binds a list again. The method always returns true.
            if (this.list != null)
            {
                this.list.LayoutListChanged -= new LayoutListEventHandler(list_LayoutListChanged);
                this.list.ActiveElementChanged -= new LayoutListEventHandler(list_ActiveElementChanged);
                this.list.PropertyChanged -= new PropertyChangedEventHandler(list_PropertyChanged);
            }

            if (this.manager != null)
            {
                this.manager.DockingStateChanged -= new DockingChangedEventHandler(manager_DockingStateChanged);
            }

            this.CaptionElement.Text = String.Empty;
            this.TabStripElement.Items.Clear();
            this.TabStripElement.SelectedTab = null;
            this.list = null;

            return true;
        }

        /// <summary>
        /// Content area expressed in the coordinates of the hosting control's parent, which is
        /// where the DockSite positions dockables. It converts from control coordinates to screen
        /// coordinates to the parent's client coordinates. Example: content at (0,20), size
        /// 200x150, in a borderless control at (10,10) gives (10,30,200,150). A negative size falls
        /// back to the control's ClientRectangle. With no tree, or a missing or disposed parent, it
        /// returns Rectangle.Empty.
        /// </summary>
        [Browsable(false)]
        public Rectangle PresenterClientBounds
        {
            get
            {
                Rectangle boundingRect = new Rectangle( this.ContentPrimitive.LocationToControl(), this.ContentPrimitive.Size);

                if (this.ElementTree != null &&
                    this.ElementTree.Control.Parent != null &&
                    !this.ElementTree.Control.Parent.IsDisposed)
                {
                    Rectangle screenBounds = this.ElementTree.Control.RectangleToScreen(boundingRect);
                    if (screenBounds.Width < 0 || screenBounds.Height < 0)
                        return this.ElementTree.Control.ClientRectangle;
                    return this.ElementTree.Control.Parent.RectangleToClient(screenBounds);
                }
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// The same content rectangle, left in the hosting control's own coordinates without any
        /// translation.
        /// </summary>
        [Browsable(false)]
        public Rectangle PresenterClientRectangle
        {
            get
            {
                return new Rectangle(this.ContentPrimitive.LocationToControl(),
                                        this.ContentPrimitive.Size);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the presenter is active or not.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
        }

        /// <summary>
        /// Activates the current active dockable element
        /// </summary>
        public void Activate()
        {
            this.CaptionElement.Activate();
            
            if (this.list != null && this.list.Count > 0)
            {
                IDockable first = this.list.Count > 0 ? this.list[0] : null;
                IDockable presentingElement = this.list.ActiveElement != null ? this.list.ActiveElement : first;

                this.InitializeCaption(presentingElement);
                this.InitializeTab(presentingElement);
                this.InitializePresenter(presentingElement);

                this.RaiseActivated(presentingElement, new EventArgs());
            }

            this.isActive = true;
        }

        /// <summary>
        /// Deactivates the current dockable element
        /// </summary>
        public void Deactivate()
        {
            // Does nothing on an inactive presenter. With no list, the presenting element is null
            // and RaiseDeactivated forwards nothing. The active field is not cleared, but isActive
            // becomes false, so the next Activate forwards again.
            if (this.IsActive)
            {
                this.CaptionElement.Deactivate();

                IDockable first = this.list != null && this.list.Count > 0 ? this.list[0] : null;
                IDockable presentingElement = this.list != null && this.list.ActiveElement != null ? this.list.ActiveElement : first;

                this.RaiseDeactivated(presentingElement, new EventArgs());

                this.isActive = false;
            }
        }

        /// <summary>
        /// Assigns the list without subscribing to its events. It copies the caption button
        /// visibility from an active IToolWindowLayoutController. A non-null list is required, and
        /// a hosting tree is required when a tooltip is set.
        /// </summary>
        internal void AutoHideInitialize(LayoutList list)
        {
            this.list = list;

            IToolWindowLayoutController toolWindowLayout = this.list.ActiveElement as IToolWindowLayoutController;
            if (toolWindowLayout != null)
            {
                this.captionElement.DropDownButtonVisible = toolWindowLayout.DropDownButtonVisible;

                this.captionElement.HideButtonVisible = toolWindowLayout.HideButtonVisible;
                this.captionElement.CloseButtonVisible = toolWindowLayout.CloseButtonVisible;

                if (this.list.ActiveElement is DockWindow &&
                    !string.IsNullOrEmpty(((DockWindow)list.ActiveElement).ToolTipText))
                {
                    ((DockingManager)this.list.ActiveElement.DockManager).ToolTip.SetToolTip(this.ElementTree.Control, ((DockWindow)list.ActiveElement).ToolTipText);
                }
            }
        }

        /// <summary>
        /// Returns false and does nothing when the list is unchanged. A null list is accepted: tabs
        /// and caption are then left alone, and Activate only marks the caption and presenter
        /// active. Otherwise the order matches Refresh: tabs, caption, the site's Deactivate, then
        /// Activate.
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

            this.InitializeTabs();
            this.InitializeCaption();

            if (this.site != null)
            {
                ((DockSite)this.site).Deactivate((ILayoutPresenter)null, true);
            }

            this.Activate();
            
            return true;
        }

        void manager_DockingStateChanged(object sender, DockingChangedEventArgs e)
        {
            LayoutList senderList = sender as LayoutList;

            // Handles only dockable senders that belong to this list, and ignores
            // DockState.Default.
            if (this.list != null && senderList == null && e.DockState != DockState.Default)
            {
                IDockable dockable = sender as IDockable;

                if (dockable != null && list.Contains(dockable))
                {
                    DockableTab tab = this.GetTabByElement(dockable);
                    // A dockable that is neither Docked nor Floating gets its tab hidden and is
                    // placed with requireLayout false. Any other state shows the tab and requires
                    // layout.
                    if (e.DockState != DockState.Docked && e.DockState != DockState.Floating)
                    {
                        if (tab != null)
                        {
                            tab.Visibility = ElementVisibility.Collapsed;
                        }
                        ((DockSite)dockable.DockingSite).SetExplicitLayout(dockable, this.PresenterClientBounds, false);
                        
                        return;
                    }

                    if (tab != null)
                    {
                        tab.Visibility = ElementVisibility.Visible;
                    }

                    ((DockSite)dockable.DockingSite).SetExplicitLayout(dockable, this.PresenterClientBounds, true);
                }
            }
        }

        /// <summary>
        /// Uses the list parameter, not the field. Each item and the list itself must have a
        /// DockSite, since both are cast and used without checks. count ends as the number of items
        /// that are Docked or Floating.
        /// </summary>
        internal void Perform(LayoutList list)
        {
            int count = 0;
            for (int i = 0; i < list.Count; i++)
            {
                DockableTab tab = this.GetTabByElement(list[i]);

                if (list[i].DockState != DockState.Docked && list[i].DockState != DockState.Floating)
                {
                    if (tab != null)
                    {
                        tab.Visibility = ElementVisibility.Collapsed;
                    }

                    ((DockSite)list[i].DockingSite).SetExplicitLayout(list[i], this.PresenterClientBounds, false);
                }
                else
                {
                    if (tab != null)
                    {
                        tab.Visibility = ElementVisibility.Visible;
                    }
                    ((DockSite)list[i].DockingSite).SetExplicitLayout(list[i], this.PresenterClientBounds, true);

                    count++;
                }
            }

            //Perform the layout for the active element that accomplishes the IToolWindowLayoutController
            IToolWindowLayoutController toolWindowLayout = list.ActiveElement as IToolWindowLayoutController;

            if (toolWindowLayout != null)
            {
                bool hideComplex = false;

                // Applies only to floating containers. ComplexPlanar clears the window title.
                // Plain or ComplexMultiple hides the caption and moves the active element's text
                // into the form title.
                if(list.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite)
                {
                    Form form = this.ElementTree.Control.FindForm();

                    SiteComplexity complexity = ((DockSite)list.DockingSite).GetSiteComplexity();

                    if (complexity == SiteComplexity.ComplexPlanar)
                    {
                        if (form != null)
                        {
                            form.Text = String.Empty;
                        }
                    }
                    else if (complexity == SiteComplexity.Plain || complexity == SiteComplexity.ComplexMultiple)
                    {
                        hideComplex = true;

                        if (form != null)
                        {
                            form.Text = list.ActiveElement.Text;
                        }
                    }
                }

                if (hideComplex)
                {
                    // Goes through the CaptionVisible setter, so a real change also re-lays out
                    // the presenter.
                    CaptionVisible = false;
                }
                else
                {
                    if (this.CaptionVisible != toolWindowLayout.CaptionVisible)
                    {
                        this.CaptionVisible = toolWindowLayout.CaptionVisible;
                    }
                    if (this.TabStripVisible != toolWindowLayout.TabStripVisible)
                    {
                        this.TabStripVisible = toolWindowLayout.TabStripVisible;
                    }
                }

                // Example: two Docked items and one hidden item give a count of 2, so the tab
                // strip is shown even if the controller asks to hide it.
                if (count > 1)
                {
                    this.TabStripVisible = true;
                }

                this.CaptionElement.CloseButtonVisible = toolWindowLayout.CloseButtonVisible;
                this.CaptionElement.HideButtonVisible = toolWindowLayout.HideButtonVisible;
                this.CaptionElement.DropDownButtonVisible = toolWindowLayout.DropDownButtonVisible;

                if (list.ActiveElement is DockWindow && 
                    !string.IsNullOrEmpty(((DockWindow)list.ActiveElement).ToolTipText))
                {
                    ((DockingManager)this.manager).ToolTip.SetToolTip(this.ElementTree.Control, ((DockWindow)list.ActiveElement).ToolTipText);
                }
            }
        }

        /// <summary>
        /// For a floating container site, clears the form title and, when the site shows exactly
        /// one presenter, collapses the caption and puts the active element's text in the title. It
        /// sets Visibility directly, bypassing the CaptionVisible setter and its re-layout.
        /// </summary>
        private void UpdateFloating(LayoutList list)
        {
            if (list.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite)
            {
                Form form = ((Control)list.DefaultPresenter).FindForm();
                if (form != null)
                {
                    form.Text = "";
                }
                if (((DockSite)list.DockingSite).VisiblePresentersCount == 1)
                {
                    this.captionElement.Visibility = ElementVisibility.Collapsed;
                    if (form != null && list.ActiveElement != null)
                    {
                        form.Text = list.ActiveElement.Text;
                    }
                }
            }
        }

        #region ILayoutPresenter Members
        /// <summary>
        /// SetState and SetGuid have no effect on this presenter.
        /// </summary>
        public void SetState(DockState state)
        {

        }

        public void SetGuid(string guid)
        {
        }
        #endregion

        #region Raise methods

        public void RaiseActivated(object sender, EventArgs e)
        {
            // Forwards only when the sender differs from the last forwarded element or the
            // presenter is inactive. Example: two Activate calls for the same element while the
            // presenter is active forward once. The sender is recorded as an IDockable, or null
            // when it is not one.
            if (this.active != sender || !this.IsActive)
            {
                ISupportDockingInternal supportDock = sender as ISupportDockingInternal;
                if (supportDock != null)
                {
                    supportDock.RaiseActivated(supportDock, e);
                }

                this.active = sender as IDockable;
            }
        }

        public void RaiseDeactivated(object sender, EventArgs e)
        {
            // Forwards unconditionally and leaves the active field untouched.
            ISupportDockingInternal supportDock = sender as ISupportDockingInternal;
            if (supportDock != null)
            {
                supportDock.RaiseDeactivated(supportDock, e);
            }
        }

        /// <summary>
        /// Closing is not handled here: this reports false without raising anything, and
        /// RaiseClosed does nothing.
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

    /// <summary>
    /// A StripLayoutPanel with no added behavior that gives the presenter's vertical stack its own
    /// type.
    /// </summary>
    internal class DockPresenterLayout : StripLayoutPanel
    {
        public DockPresenterLayout()
        {

        }
    }

    internal class DockingTabStripElement : RadTabStripElement
    {
        public DockingTabStripElement()
            : base()
        {

        }

        /// <summary>
        /// The override does not call base, so the base tab strip's mouse-down handling never runs
        /// for this strip.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
        }
    }
}
