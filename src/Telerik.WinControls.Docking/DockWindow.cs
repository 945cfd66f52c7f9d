/*
 * Defines an abstract dockable panel that keeps its own docking state, sizes, caption text, image,
 * tooltip and button-visibility flags, and passes each change to the layout presenter that hosts
 * it when one can be found. The presenter is looked up on every access through DefaultPresenter,
 * which searches the assigned docking site's tree for the node holding this window. Because of
 * this, every setter first stores its value locally and only pushes it onward when the window is
 * attached. The manager and site are injected through SetDockManager and SetDockingSite; until
 * then, state changes only update fields, and Show, Hide and DockTo do nothing. Activated and
 * Deactivated reach subscribers only while the manager is a DockingManager with ProcessEvents on,
 * while Closing and Closed are raised without that check.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
	/// <summary>
	/// Abstract base class for all dockable controls.
	/// </summary>
	public abstract class DockWindow : System.Windows.Forms.Panel, IDockable, ISupportDockingInternal, IToolWindowLayoutController, ILayoutController,
        System.ComponentModel.ISupportInitialize, IDraggable
	{
		#region Private members.

        /// <summary>
        /// Backing field for Text, returned instead of the base Control text; protected so a
        /// derived pane can change the default caption in its constructor, as DocumentPane does.
        /// </summary>
        protected string text = "DockPanel";
        /// <summary>
        /// Starts empty, and EndInit skips tooltip registration while it stays empty.
        /// </summary>
        private string toolTipText = string.Empty;
	    /// <summary>
	    /// A fresh identity per instance; SetGuid or the ID setter can replace it.
	    /// </summary>
	    private Guid guid = Guid.NewGuid();
		/// <summary>
		/// Only stored and returned by MinSize; nothing in this class enforces it against the
		/// current size.
		/// </summary>
		private int minSize = 25;

        private bool captionVisible = true;
        private bool tabStripVisible = true;
        private bool closeButtonVisible = true;
        private bool hideButtonVisible = true;
        private bool dropDownButtonVisible = true;

		/// <summary>
		/// Default docked size of 100 x 200, applied by the constructor before any SetBoundsCore
		/// call records a real size.
		/// </summary>
		private const int DEFAULT_WIDHT = 100;
		private const int DEFAULT_HEIGHT = 200;

		/// <summary>
		/// Written by the DockState setter after its transition checks, or directly by SetState,
		/// which skips those checks.
		/// </summary>
		protected DockState dockState;
		protected DockPosition dockPos;

		/// <summary>
		/// Injected through SetDockManager and SetDockingSite; most members test them for null and
		/// stay local-only until they are set.
		/// </summary>
		protected IDockManager manager;
		protected IDockingSite site;

		private Size autoHideSize;
		private Size floatSize;
		private Size dockSize;

        /// <summary>
        /// Created in the constructor and released in Dispose, which sets the field to null.
        /// </summary>
        private DockContextMenu dockContextMenu;
        
		/// <summary>
		/// Keys into the inherited Control.Events list, so each event costs storage only once a
		/// handler is added.
		/// </summary>
		private static readonly object ActivatedEventKey = new object();
		private static readonly object DeactivatedEventKey = new object();
		private static readonly object ClosingEventKey = new object();
		private static readonly object ClosedEventKey = new object();

	    private string description;

        private System.Drawing.Image image;
		#endregion

		#region Construction and finalization.

		/// <summary>
		/// Default Contructor, defines the styles used in drawing the panel and initiate the context menu.
		/// </summary>
		public DockWindow()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			dockSize = new Size(DEFAULT_WIDHT, DEFAULT_HEIGHT);
			// Initial floating size of 150 x 300, later replaced by OnSizeChanged with the size of
			// the floating container.
			floatSize = new Size(150, 300);
            dockContextMenu = new DockContextMenu(this);
            // EndInit is called right away because the menu is built in code, not through a
            // designer's BeginInit/EndInit pair.
            dockContextMenu.EndInit();
		}

        #endregion

        /// <summary>
        /// While visible inside a floating container site, records the site's size rather than this
        /// panel's own size as PreferredFloatSize, so the last floating size is remembered.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.DockingSite != null && this.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite && this.Visible)
            {
                this.PreferredFloatSize = (this.DockingSite as DockSite).Size;
            }
        }

        /// <summary>
        /// Copies explicit size changes into PreferredDockSize before the base call, which also
        /// passes the size on to the presenter's layout list. Only the exact values Size, Width or
        /// Height match, so a combined flag such as All leaves the preferred size alone. Example: a
        /// width-only call with width 300 and a preferred size of 100 x 200 gives 300 x 200.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (specified == BoundsSpecified.Size)
            {
                PreferredDockSize = new Size(width, height);
            }
            else if (specified == BoundsSpecified.Width)
            {
                PreferredDockSize = new Size(width, this.PreferredDockSize.Height);
            }
            else if (specified == BoundsSpecified.Height)
            {
                PreferredDockSize = new Size(this.PreferredDockSize.Width, height);
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Turns on double-buffered, WM_PAINT-only painting and notify messages; flags that are not
        /// passed keep their current values, because SetStyle only changes the bits it is given.
        /// </summary>
        internal void RecreateStyles()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.EnableNotifyMessage | ControlStyles.OptimizedDoubleBuffer, true);
        }

        [Browsable(false)]
        public DockContextMenu DockContextMenu
        {
            get { return this.dockContextMenu; }
        }

        #region IDockable members.

        /// <summary>
        /// Transition rules, checked in order: nothing happens when the value is unchanged, or when
        /// Floating is requested in design mode. Leaving Hidden or AutoHide goes through Show.
        /// Docked to Hidden or AutoHide goes through the manager's Hide. TabbedDocument to
        /// AutoHide, and the reverse, are rejected. Only the remaining transitions store the value
        /// and ask the manager to carry it out.
        /// </summary>
        [Category("Docking")]
		public DockState DockState
		{
			get { return dockState; }
			set
			{
                if (this.dockState == value || ((DesignMode) && (value == DockState.Floating)))
                {
                    return;
                }

                // The requested value is neither stored here nor passed on, so asking for Floating
                // from AutoHide ends in the same Show call as asking for Docked.
                if ((dockState == DockState.Hidden || dockState == DockState.AutoHide) &&
					(value == DockState.Docked || value == DockState.Floating))
				{
					Show();
					return;
				}

                // The manager's Hide takes a flag that picks auto-hide over plain hiding;
                // dockState itself is not assigned on this path.
                if (dockState == DockState.Docked && (value == DockState.Hidden || value == DockState.AutoHide))
				{
                    if (DockManager != null)
                    {
					    DockManager.Hide(this, value == DockState.AutoHide);
                    }
					return;
				}

                // Outside design mode this invalid transition is ignored silently instead of
                // throwing.
                if (dockState == DockState.TabbedDocument && value == DockState.AutoHide)
                {
                    if (this.DesignMode)
                    {
                        throw new NotSupportedException("This is not valid state for tabbed document container. Please first change state to Docked and then to AutoHide.");
                    }
                    return;
                }

                if (dockState == DockState.AutoHide && value == DockState.TabbedDocument)
                {
                    if (this.DesignMode)
                    {
                        throw new NotSupportedException("This is not valid state for DockPanel. Please first change state to Docked and then to TabbedDocument.");
                    }

                    return;
                }

				// Stored before the manager null check, so a window that is not yet attached still
				// keeps the requested state.
				dockState = value;

                if (manager == null)
                {
                    return;
                }

                // Each state maps to one manager call; Default is handled the same way as Docked,
                // using the stored DockPosition.
                switch (dockState)
                {
                    case DockState.Floating:
                        {
                            DockManager.Float(this);
                            break;
                        }
                    case DockState.Docked:
                        {
                            DockManager.SetDock(this, this.DockPosition);
                            break;
                        }
                    case DockState.AutoHide:
                        {
                            DockManager.Hide(this, true);
                            break;
                        }
                    case DockState.Hidden:
                        {
                            DockManager.Hide(this);
                            break;
                        }
                    case DockState.TabbedDocument:
                        {
                            // Documents are placed on the manager's primary site rather than on
                            // this window's current docking site.
                            DockManager.PrimarySite.SetDocument(this);
                            break;
                        }
                    case DockState.Default:
                        {
                            DockManager.SetDock(this, this.DockPosition);
                            break;
                        }
                }
            }
		}

        /// <summary>
        /// Virtual so that derived windows can report another kind; DocumentPane returns Document.
        /// </summary>
        [Browsable(false)]
        public virtual DockType DockType
	    {
            get { return DockType.ToolWindow; }
	    }

		[Category("Docking")]
		[Browsable(false)]
		[ReadOnly(true)]
		public DockPosition DockPosition
		{
			// A plain field with no side effects; the DockState setter reads it when docking.
			get { return dockPos; }
			set { dockPos = value; }
		}

		[Browsable(false)]
		public IDockManager DockManager
		{
            // Read-only here; it changes only through SetDockManager.
            get { return manager; }
		}

        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDockingSite DockingSite
		{
            get { return site; }
		}

		/// <summary>
		/// The getter replaces an empty value with a new one before returning it, so reading ID
		/// never yields Guid.Empty.
		/// </summary>
		[Category("Docking")]
		public Guid ID
		{
			get
			{
                if (this.guid == Guid.Empty)
                {
                    this.guid = Guid.NewGuid();
                }
                return this.guid;
			}
			set { guid = value; }
		}

        [Category("Docking")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// The setter asks the DockingManager to lay out its auto-hide panel right away, so a new
        /// size takes effect without waiting for another layout pass.
        /// </summary>
        [Browsable(false)]
		public Size AutoHideSize
		{
			get { return autoHideSize; }
			set 
			{ 
				autoHideSize = value;
                if (manager != null)
                {
                    DockingManager dockingManager = this.manager as DockingManager;
                    dockingManager.PerformLayout(dockingManager.AutoHidePanel, "Size");
                }
            }
		}

        /// <summary>
        /// Stored locally and also copied to the hosting presenter's layout list, so the layout
        /// node that holds this window uses the new size.
        /// </summary>
        [Browsable(false)]
        public Size PreferredDockSize
        {
            get { return dockSize; }
            set
            {
                dockSize = value;
                if (DefaultPresenter != null)
                {
                    DefaultPresenter.LayoutList.PreferredDockSize = dockSize;
                }
            }
        }

        [Browsable(false)]
        public Size PreferredFloatSize
        {
            get { return floatSize; }
            set { floatSize = value; }
        }

        /// <summary>
        /// Gets or sets the image that is displayed on a tab element.
        /// </summary>
        [Description("Gets or sets the image that is displayed on a tab element.")]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(null)]
        public Image Image
        {
            get { return this.image; }
            // Looks up this window's tab in whichever presenter kind hosts it and updates the
            // tab's image; with no presenter, or another presenter type, the image is only stored.
            set
            {
                this.image = value;

                if (DefaultPresenter != null)
                {
                    DockableTab tab = null;

                    if (DefaultPresenter is DockPresenterControl)
                    {
                        tab = ((DockPresenterControl)DefaultPresenter).DockPresenterElement.GetTabByElement(this);
                    }
                    else if (DefaultPresenter is DocumentPresenterControl)
                    {
                        tab = ((DocumentPresenterControl)DefaultPresenter).DocumentPresenterElement.GetTabByElement(this);
                    }

                    if (tab != null)
                    {
                        tab.Image = value;
                    }
                }
            }
        }

		/// <summary>
		/// Leaves at once while the DockingManager is not processing events. Otherwise it brings an
		/// auto-hidden window into view, makes this window the presenter's active element and
		/// activates the presenter when needed. It then calls the site's Deactivate with that
		/// presenter, focuses the panel and raises Activated.
		/// </summary>
		public virtual void Activate()
		{
            if (manager != null && manager is DockingManager)
            {
                if (!(manager as DockingManager).ProcessEvents)
                {
                    return;
                }

                if (this.DockState == DockState.AutoHide)
                {
                    (manager as DockingManager).ActivateContent(this);
                }
            }

            if (DefaultPresenter != null)
            {
                // Computed before ActiveElement is assigned, because after that assignment the
                // second condition would always be false.
                bool activate = !DefaultPresenter.IsActive ||
                    DefaultPresenter.LayoutList.ActiveElement != this;

                DefaultPresenter.LayoutList.ActiveElement = this;
                if (activate)
                {
                    DefaultPresenter.Activate();
                }
                if (this.DockingSite is DockSite)
                {
                    (this.DockingSite as DockSite).Deactivate(DefaultPresenter, true);
                }
            }

			this.Focus();
			OnActivated(new EventArgs());
		}

        #endregion

        #region Events

        /// <summary>
		/// Documentation the event handler
		/// </summary>
		[Category("Action"), Description("Occurs when the IDockable is activated."), Browsable(true)]
		public event EventHandler Activated
		{
			add { Events.AddHandler(ActivatedEventKey, value); }
			remove { Events.RemoveHandler(ActivatedEventKey, value); }
		}

		/// <summary>
		/// Handlers run only when the manager is a DockingManager that is processing events;
		/// without a manager the event is silently dropped.
		/// </summary>
		protected void OnActivated(EventArgs e)
		{
            if (this.manager != null && this.manager is DockingManager && (this.manager as DockingManager).ProcessEvents)
            {
                EventHandler activatedHandler = (EventHandler)Events[ActivatedEventKey];
                if (activatedHandler != null)
                {
                    activatedHandler(this, e);
                }
            }
		}

        /// <summary>
        /// Gets the default presenter corresponding to the layout this instance is associated with.
        /// </summary>
        public ILayoutPresenter DefaultPresenter
        {
            // Recomputed on every access by a search from the site's root node. It returns null
            // when no site is set or when this window is not found in the tree.
            get
            {
                if (this.DockingSite != null)
                {
                    BinaryNode<LayoutList> node = (this.DockingSite as DockSite).FindDockable(this, (this.DockingSite as DockSite).RootNode);
                    if(node != null)
                    {
                        return node.Value.LayoutPresenter;
                    }
                }
                return null;   
            }
        }

        /// <summary>
		/// Occurs when the IDockable is deactivated.
		/// </summary>
		[Category("Action"), Description("Occurs when the IDockable is deactivated."), Browsable(true)]
		public event EventHandler Deactivated
		{
			add { Events.AddHandler(DeactivatedEventKey, value); }
			remove { Events.RemoveHandler(DeactivatedEventKey, value); }
		}

		/// <summary>
		/// Occurs when the IDockable is hide or closing.
		/// </summary>
		[Category("Action"), Description("Occurs when the IDockable is hide or closing."), Browsable(true)]
		public event System.ComponentModel.CancelEventHandler Closing
		{
			add { Events.AddHandler(ClosingEventKey, value); }
			remove { Events.RemoveHandler(ClosingEventKey, value); }
		}

		/// <summary>
		/// Occurs when the IDockable is hide or close.
		/// </summary>
		[Category("Action"), Description("Occurs when the IDockable is hide or close."), Browsable(true)]
		public event EventHandler Closed
		{
			add { Events.AddHandler(ClosedEventKey, value); }
			remove { Events.RemoveHandler(ClosedEventKey, value); }
		}

		protected void OnDeactivated(EventArgs e)
		{
            if (this.manager != null && this.manager is DockingManager && (this.manager as DockingManager).ProcessEvents)
            {
                EventHandler deactivatedHandler = (EventHandler)Events[DeactivatedEventKey];
                if (deactivatedHandler != null)
                {
                    deactivatedHandler(this, e);
                }
            }
		}

		/// <summary>
		/// Unlike Activated and Deactivated, raised without checking the manager; handlers can set
		/// Cancel, which RaiseClosing reports back.
		/// </summary>
		protected void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			System.ComponentModel.CancelEventHandler handler = (System.ComponentModel.CancelEventHandler)Events[ClosingEventKey];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected void OnClosed(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[ClosedEventKey];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Lets the manager take the window out of its layout first, then hides the control itself;
		/// does nothing at all without a manager.
		/// </summary>
		public void Hide()
		{
			if (DockManager == null)
				return;

			DockManager.Hide(this);
			base.Hide ();
		}

		/// <summary>
		/// Mirrors Hide: the manager restores the window, then the control is made visible; does
		/// nothing without a manager.
		/// </summary>
		public void Show()
		{
			if (DockManager == null)
				return;

			DockManager.Show(this);
			base.Show();
		}

		/// <summary>
		/// Docks relative to another dockable; the request is dropped when no manager is set.
		/// </summary>
		public void DockTo(IDockable window, DockPosition dockPosition)
		{
			if (DockManager == null)
				return;
			DockManager.SetDock(this, window, dockPosition);
		}

		/// <summary>
		/// Kept in the text field rather than passed to the base Control, so the setter alone
		/// decides where the caption text appears.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return text; }
			set
			{
				text = value;
                // In a dock presenter, the text goes to the caption (only if this window is
                // active), to the tab and, for auto-hide, to the manager. It can also go to the
                // floating host's title. In a document presenter, only the tab is updated.
                if (this.DefaultPresenter != null)
                {
                    DockPresenterControl presenter = this.DefaultPresenter as DockPresenterControl;
                    if (presenter != null)
                    {
                        if (presenter.LayoutList.ActiveElement == this)
                        {
                            presenter.DockPresenterElement.CaptionElement.Text = text;
                        }

                        DockableTab tab = presenter.DockPresenterElement.GetTabByElement(this);
                        if (tab != null)
                        {
                            tab.Text = text;
                            // Lays out the tab strip again for this tab after the text change.
                            presenter.DockPresenterElement.TabStripElement.PerformLayoutCore(tab);
                        }

                        // The floating host's title follows only the active window, and only when
                        // the site's complexity is Plain or ComplexMultiple.
                        if (this.DockingSite != null && this.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite)
                        {
                            SiteComplexity complexity = (this.DockingSite as DockSite).GetSiteComplexity();
                            if (presenter.LayoutList.ActiveElement == this)
                            {
                                if (complexity == SiteComplexity.Plain || complexity == SiteComplexity.ComplexMultiple)
                                {
                                    this.DockingSite.Host.Text = text;
                                }
                            }
                        }

                        if (this.DockState == DockState.AutoHide)
                        {
                            (this.DockManager as DockingManager).SetText(this, text);
                        }
                    }
                    else
                    {
                        DocumentPresenterControl docPresenter = this.DefaultPresenter as DocumentPresenterControl;
                        if (docPresenter != null)
                        {
                            DockableTab tab = docPresenter.DocumentPresenterElement.GetTabByElement(this);
                            if (tab != null)
                            {
                                tab.Text = text;
                                docPresenter.DocumentPresenterElement.TabStripElement.PerformLayout();
                            }
                        }
                    }

                    

                }
            }
		}

        /// <summary>
        /// Returns this window's tab from either presenter kind, or null when it is unattached or
        /// hosted by another presenter type.
        /// </summary>
        [Browsable(false)]
        public DockableTab DockableTab
        {
            get
            {
                if (this.DefaultPresenter != null)
                {
                    if (this.DefaultPresenter is DockPresenterControl)
                    {
                        return ((DockPresenterControl)this.DefaultPresenter).DockPresenterElement.GetTabByElement(this);
                    }
                    else if (this.DefaultPresenter is DocumentPresenterControl)
                    {
                        return ((DocumentPresenterControl)this.DefaultPresenter).DocumentPresenterElement.GetTabByElement(this);
                    }
                }

                return null;
            }
        }

		#endregion

		#region ISupportDockingInternal members.

		/// <summary>
		/// These setters only assign fields and start no layout, so assigning a manager does not
		/// replay an already stored DockState.
		/// </summary>
		public void SetDockManager(IDockManager manager)
		{
			this.manager = manager;
		}

		public void SetDockingSite(IDockingSite site)
		{
			this.site = site;
		}

		/// <summary>
		/// Bypasses every transition rule in the DockState setter and notifies no manager.
		/// </summary>
		public void SetState(DockState state)
		{
			dockState = state;
		}

		/// <summary>
		/// Uses the Guid string constructor, so a null or badly formatted string throws instead of
		/// leaving the old identity in place.
		/// </summary>
		public void SetGuid(string guid)
		{
            this.guid = new Guid(guid);
		}

		public void RaiseActivated(object sender, EventArgs e)
		{
			OnActivated(e);
		}

		public void RaiseDeactivated(object sender, EventArgs e)
		{
			OnDeactivated(e);
		}

		/// <summary>
		/// Returns the Cancel flag after all handlers have run; true means a handler vetoed the
		/// close.
		/// </summary>
		public bool RaiseClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			OnClosing(e);
			return e.Cancel;
		}

		public void RaiseClosed(object sender, EventArgs e)
		{
			OnClosed(e);
		}

		#endregion

		#region ISupportDockingEx members

        /// <summary>
        /// Gets or sets the caption visibility.
        /// </summary>
        [Category("ToolWindow")]
        [Description("Gets or sets the caption visibility.")]
        [DefaultValue(true)]
        public bool CaptionVisible
        {
            // Applied at once only to a DockPresenterControl host; under a document presenter the
            // flag is only stored. This also holds for the other visibility properties below.
            get { return captionVisible; }
            set
            {
                captionVisible = value;
                if (DefaultPresenter != null && DefaultPresenter is DockPresenterControl)
                {
                    (DefaultPresenter as DockPresenterControl).DockPresenterElement.CaptionVisible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the tab strip visibility.
        /// </summary>
        [Category("ToolWindow")]
        [Description("Gets or sets the tab strip visibility.")]
        [DefaultValue(true)]
        public bool TabStripVisible
        {
            get { return tabStripVisible; }
            set
            {
                tabStripVisible = value;
                if (DefaultPresenter != null && DefaultPresenter is DockPresenterControl)
                {
                    (DefaultPresenter as DockPresenterControl).DockPresenterElement.TabStripVisible = value;
                }
            }
        }

        /// <summary>
		/// Gets or sets the close button visibility.
		/// </summary>
        [Category("ToolWindow")]
        [Description("Gets or sets the close button visibility.")]
        [DefaultValue(true)]
        public bool CloseButtonVisible
        {
            get { return closeButtonVisible; }
            set
            {
                closeButtonVisible = value;
                if (DefaultPresenter != null && DefaultPresenter is DockPresenterControl)
                {
                    (DefaultPresenter as DockPresenterControl).DockPresenterElement.CaptionElement.CloseButtonVisible = value;
                }
            }
        }

		/// <summary>
		/// Gets or sets the hide button visibility.
		/// </summary>
        [Category("ToolWindow")]
        [Description("Gets or sets the hide button visibility.")]
        [DefaultValue(true)]
        public bool HideButtonVisible
        {
            get { return hideButtonVisible; }
            set
            {
                hideButtonVisible = value;
                if (DefaultPresenter != null && DefaultPresenter is DockPresenterControl)
                {
                    (DefaultPresenter as DockPresenterControl).DockPresenterElement.CaptionElement.HideButtonVisible = value;
                }
            }
        }

        /// <summary>
		/// Gets or sets the close button visibility.
		/// </summary>
		[Category("ToolWindow")]
        [Description("Gets or sets the close button visibility.")]
        [DefaultValue(true)]
        public bool DropDownButtonVisible
        {
            get { return dropDownButtonVisible; }
            set
            {
                dropDownButtonVisible = value;
                if (DefaultPresenter != null && DefaultPresenter is DockPresenterControl)
                {
                    (DefaultPresenter as DockPresenterControl).DockPresenterElement.CaptionElement.DropDownButtonVisible = value;
                }
            }
        }

        [Category("ToolWindow")]
        [Browsable(true)]
        [DefaultValue(25)]
        public int MinSize
        {
            get
            {
                return minSize;
            }
            set
            {
                minSize = value;
            }
        }

		/// <summary>
		/// Disposes the context menu created in the constructor and clears the field, so a second
		/// disposing call skips it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposing && this.dockContextMenu != null)
            {
                this.dockContextMenu.Dispose();
                this.dockContextMenu = null;
            }
			base.Dispose(disposing);
		}
		#endregion

        #region ISupportInitialize Members

        /// <summary>
        /// Nothing needs to be suspended during initialization; the work happens in EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// Applies a tooltip set during initialization to this panel, and to the presenter control
        /// when this window is the active element. It is skipped without a manager or with empty
        /// text.
        /// </summary>
        public void EndInit()
        {
            if (this.manager != null && !string.IsNullOrEmpty(this.toolTipText))
            {
                (this.manager as DockingManager).ToolTip.SetToolTip(this, this.toolTipText);
                if(DefaultPresenter != null && DefaultPresenter.LayoutList.ActiveElement == this)
                {
                    (this.manager as DockingManager).ToolTip.SetToolTip(DefaultPresenter as Control, this.toolTipText);
                }
            }
        }

        #endregion

        /// <summary>
        /// Always null, and the setter discards its value, so this window supplies no drag manager
        /// of its own.
        /// </summary>
        [DefaultValue(null)]
        public IDragManager DragManager
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        #region IDraggable Members

        /// <summary>
        /// The drag callbacks take no action, and DragableFrame reports an empty rectangle.
        /// </summary>
        public void OnDragBegan()
        {
        }

        public void OnDragEnded()
        {
        }

        public Rectangle DragableFrame
        {
            get { return Rectangle.Empty; }
        }

        [DefaultValue("")]
        [Description("Determines the ToolTip show when the mouse hovers over control or associated layout presenter.")]
        [Browsable(true)]
        public string ToolTipText
        {
            get
            {
                return this.toolTipText;
            }
            // Unlike EndInit, this applies the text even when it is empty, and the presenter
            // control gets it only while this window is its active element.
            set
            {
                this.toolTipText = value;

                if (this.manager != null)
                {
                    (this.manager as DockingManager)
                        .ToolTip.SetToolTip(this, this.toolTipText);
                    if (this.DefaultPresenter != null && this.DefaultPresenter.LayoutList.ActiveElement == this)
                    {
                        (manager as DockingManager)
                             .ToolTip.SetToolTip(DefaultPresenter as Control, this.toolTipText);
                    }
                }
            }
        }

        #endregion
    }

    #region EventHandlers

    /// <summary>
    /// Represends "SelectedIndexChanged" event args
    /// </summary>
    public class DockTabChangedEventArgs : EventArgs
    {
        private DockableTab tab;

        /// <summary>
        /// Carries the tab involved in a selection change; DockWindow returns the tab's element as
        /// IDockable, or null when that element does not implement it.
        /// </summary>
        public DockTabChangedEventArgs(DockableTab tab)
        {
            this.tab = tab;
        }

        public DockTabChangedEventArgs()
        {
        }

        public DockableTab Tab
        {
            get { return this.tab; }
        }

        public IDockable DockWindow
        {
            get { return this.tab.Element as IDockable; }
        }
    }

    /// <summary>
    /// Represends "SelectedIndexChanging" event args
    /// </summary>
    public class DockTabChangingEventArgs : System.ComponentModel.CancelEventArgs
    {
        private DockableTab tab;

        /// <summary>
        /// Derives from CancelEventArgs so that handlers of the changing notification can set
        /// Cancel; DockWindow is resolved from the tab's element the same way as in the changed
        /// arguments.
        /// </summary>
        public DockTabChangingEventArgs(DockableTab tab)
        {
            this.tab = tab;
        }

        public DockTabChangingEventArgs()
        {
        }

        public DockableTab Tab
        {
            get { return this.tab; }
        }

        public IDockable DockWindow
        {
            get { return this.tab.Element as IDockable; }
        }
    }

    #endregion

}
