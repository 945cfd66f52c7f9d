using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Telerik.WinControls;
using System.Text;
using System.IO;
using Telerik.WinControls.Docking.Assistance;
using Telerik.WinControls.Docking;
using System.Drawing.Design;

namespace Telerik.WinControls.Docking
{
	/// <summary>
	/// Manages the docking layout and operations for a set of IDockable Controls (toolwindows and documents).
	/// </summary>
    [Designer("Telerik.WinControls.Docking.Design.DockingManagerDesigner, Telerik.WinControls.UI.Design, Version=2010.2.10.0914, Culture=neutral, PublicKeyToken=5bb2a467cbec794e")]
    [ToolboxItem(false)]
    public class DockingManager : AutoHideContainer, ISupportInitialize, IDockManager
    {
        #region Constants

        private const int DEFAULT_PANEL_SIZE = 200;

        #endregion

        #region Static Fields

        private static readonly object DockingStateChangedEventKey;
        private static readonly object DockingStateChangingEventKey;

        /// <summary>
        /// This margin is shared by all instances and is reset to 16x16 by every constructor call.
        /// </summary>
        internal static Size dockPositionMargin;
       
        #endregion

        #region Fields
        private string themeName = "";
		private bool isInitialized ;

		private bool allowDocking = true;
		private bool allowFloating = true;
		private bool allowHiding = true;
		private bool allowDrag = true;
        private bool quickNavigatorDialog = true;
        private bool enableDockingGuides = true;
        bool fixedSplitters;

		private bool autoDetectMdiChildForms =false;
		/// <summary>
		/// Index 0 is always the primary site, added in the constructor; floating sites follow it.
		/// </summary>
		private List<IDockingSite> dockingSites = new List<IDockingSite>(2);
		private IDragManager dragManager;

		protected List<IDockable> managedDockables = new List<IDockable>(4);
		private ContextMenuLocalizationSettings contextMenuSettings = new ContextMenuLocalizationSettings();
		private QuickAccessManager accessManager;
		private ToolTip toolTip = new ToolTip();

		/// <summary>
		/// A new BitVector32 has every bit clear, so ProcessEvents reads false until something sets
		/// it.
		/// </summary>
		private BitVector32 engineState = new BitVector32();
		/// <summary>
		/// This is a BitVector32 mask, not a bit index; another flag would need the mask 2, then 4.
		/// </summary>
		private const int PROCESS_EVENTS = 1;

		/// <summary>
		/// Signifies whether the layout is being loaded by the form designer.
		/// </summary>
		public bool LoadFromDesigner;

		private bool tdiContextMenuVisible = true;
		private bool tdiActiveMenuVisible = true;
		private bool tdiCloseButtonVisible = true;

		/// <summary>
		/// Signifies whether the events will be processed or will be blocked
		/// by the DockingManager
		/// </summary>
		internal bool ProcessEvents
		{
			get
			{
				return engineState[PROCESS_EVENTS];
			}
			set
			{
				engineState[PROCESS_EVENTS] = value;
			}
		}
	   
		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new instance of the DockingManager class.
		/// </summary>
		public DockingManager()
		{
			dragManager = new DragDockManager(this);	
			accessManager = new QuickAccessManager(this);
			DockingSite.DockingManager = this;
			dockingSites.Add(DockingSite);
			dockPositionMargin = new Size(16,16);
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		/// <summary>
		/// The event keys are created here because their static fields are readonly without
		/// initializers; the runtime runs this before any instance exists.
		/// </summary>
		static DockingManager()
		{
			dockPositionMargin = Size.Empty;
			dockPositionMargin = new Size(16, 16);

            DockingStateChangedEventKey = new object();
            DockingStateChangingEventKey = new object();
            DockTabChangedEventKey = new object();
            DockTabChangingEventKey = new object();
            EVENT_MDI_CHILD_ACTIVATE = new object();
        }
		#endregion

		#region Public Properties

		protected override void Dispose(bool disposing)
		{
			// Both the drag manager and the access manager must be non-null here; the DragManager
			// setter ignores null to preserve this.
			this.dragManager.Dispose();
			this.accessManager.Dispose();
			toolTip.Dispose();

			if (this.mdiController != null)
			{
				this.mdiController.Dispose();
			}

			// Index 0 always holds the primary site, so secondary sites are taken from index 1
			// until only the primary remains. In design mode this loop is skipped and the list is
			// simply cleared. Every secondary site must be a DockSite, or the cast throws.
			while ((dockingSites.Count > 1) && !DesignMode)
			{
				DockSite site = (DockSite)dockingSites[1];
				Control c = site;
				if ((c != null) && (c != this.PrimarySite))
				{
					// The float form hosting the site is closed before the site itself is
					// disposed.
					Form f = c.FindForm();
					if (f != null)
					{
						f.Close();
					}
				}
				site.Dispose();
				dockingSites.Remove(site);
			}
			dockingSites.Clear();
			managedDockables.Clear();
			base.Dispose(disposing);
		}
		#endregion

		#region Internal Properties
		/// <summary>
		/// Gets the ToolTip used by the docking manager
		/// </summary>
		internal ToolTip ToolTip
		{
			get
			{
				return toolTip;
			}	
		}
		#endregion
	   
		#region Overrides
		protected override Size DefaultSize
		{
			get
			{
				return new Size(300,300);
			}
		}
		
        #endregion

        #region Internal methods
        /// <summary>
        /// Raises the DockingStateChanged event.
        /// </summary>
        internal void OnStateChanged(object sender, DockingChangedEventArgs e)
        {
            this.OnDockingStateChanged(sender, e);
        }

        /// <summary>
        /// Raises the DockingStateChanging event and returns whether the change was not canceled.
        /// </summary>
        internal bool OnStateChanging(object sender, DockingChangingEventArgs e)
        {
            this.OnDockingStateChanging(sender, e);
            return !e.Cancel;
        }

        internal virtual void SetDock(BinaryNode<LayoutList> node, IDockable host, DockPosition position)
        {
            DockingSite.SetDock(node, host, position);
        }

        /// <summary>
        /// The Allow* flags are checked before anything else, and a blocked request returns without
        /// raising any event. TabbedDocument has no flag and always passes this check.
        /// </summary>
        internal virtual void CallDockingStateChanged(object sender, DockingChangedEventArgs e)
        {
            switch (e.DockState)
            {
                case DockState.Floating:
                    if (!AllowFloating)
                    {
                        return;
                    }
                    break;
                case DockState.Docked:
                    if (!AllowDocking)
                    {
                        return;
                    }
                    break;
                case DockState.AutoHide:
                    if (!this.AllowHiding)
                    {
                        return;
                    }
                    break;
                case DockState.Hidden:
                    if (!this.AllowHiding)
                    {
                        return;
                    }
                    break;
            }
            LayoutList list = sender as LayoutList;
            IDockable dockable = null;
            // A LayoutList sender acts through its active element; any other sender must itself be
            // an IDockable, or the request is dropped.
            if (list != null)
            {
                dockable = list.ActiveElement;
            }
            else
            {
                dockable = sender as IDockable;
            }

            if (dockable == null)
            {
                return;
            }

            // The changing args carry both the requested state and the dockable's current state,
            // so handlers can see both and cancel the move.
            DockingChangingEventArgs changeArgs = new DockingChangingEventArgs(e.DockState, dockable.DockState, dockable);
            this.OnDockingStateChanging(this, changeArgs);

            if (changeArgs.Cancel)
            {
                return;
            }
            // A hidden or auto-hidden dockable that is asked to dock is restored with Show rather
            // than SetDock, and the method returns without raising DockingStateChanged.
            if ((dockable.DockState == DockState.Hidden) ||
                (dockable.DockState == DockState.AutoHide))
            {
                if (e.DockState == DockState.Docked)
                {
                    this.DockingSite.Show(dockable);
                    return;
                }
            }


            // Docked to Docked does nothing, and TabbedDocument to AutoHide is ignored.
            if ((dockable.DockState == DockState.Docked) &&
                (e.DockState == DockState.Docked))
            {
                return;
            }
            if ((dockable.DockState == DockState.TabbedDocument) && (e.DockState == DockState.AutoHide))
            {
                return;
            }


            // Docked to Hidden or AutoHide is handled by Hide and returns early, so
            // DockingStateChanged is not raised for these moves either.
            if ((dockable.DockState == DockState.Docked) &&
                ((e.DockState == DockState.Hidden) ||
                (e.DockState == DockState.AutoHide)))
            {
                if (e.DockState == DockState.Hidden)
                {
                    this.DockingSite.Hide(dockable);
                    return;
                }
                else
                {
                    this.DockingSite.Hide(dockable, true);
                    return;
                }
            }


            // Layout is suspended so the site change is laid out once after the switch.
            this.SuspendLayout();
            switch (e.DockState)
            {
                case DockState.Floating:
                    // The float window opens at the current mouse position with the dockable's
                    // preferred float size.
                    DockingSite.Float(dockable, new Rectangle(Control.MousePosition, dockable.PreferredFloatSize));
                    break;
                case DockState.Docked:
                    DockingSite.SetDock(dockable, dockable.DockPosition);
                    break;
                case DockState.TabbedDocument:
                    DockingSite.SetDocument(dockable);
                    break;
                case DockState.AutoHide:
                    DockingSite.Hide(dockable, true);
                    break;
                case DockState.Hidden:
                    DockingSite.Hide(dockable);
                    break;

                // This combined value performs no site operation, but layout is still suspended
                // and resumed and the changed event is still raised.
                case DockState.Floating | DockState.Docked:
                    break;
            }
            this.ResumeLayout();

            // Only requests that reach this point raise DockingStateChanged, and they pass the
            // original args rather than changeArgs.
            OnDockingStateChanged(this, e);
        }

        /// <summary>
        /// The sender argument is ignored; the event is raised with the manager as sender, and true
        /// means no handler canceled it.
        /// </summary>
        internal bool RaiseDockingStateChanging(object sender, DockingChangingEventArgs e)
        {
            this.OnDockingStateChanging(this, e);
            if (e.Cancel)
            {
                return false;
            }
            return true;
        }

        internal void RaiseDockingStateChanged(object sender, DockingChangedEventArgs e)
        {
            this.OnDockingStateChanged(this, e);
        }

        /// <summary>
        /// All dockables in the list go to the side given by the first one's DockPosition; any
        /// position other than the four edges falls back to Left. An empty list, or a sender that
        /// is not a LayoutList, does nothing.
        /// </summary>
        private void AutoHide(object sender)
        {
            LayoutList list = sender as LayoutList;
            if ((list != null) && (list.Count > 0))
            {
                AutoHideTabGroup group = new AutoHideTabGroup();
                AutoHideTabGroupCollection groups = null;
                switch (list[0].DockPosition)
                {
                    case DockPosition.Left:
                        groups = this["Left"];
                        break;
                    case DockPosition.Right:
                        groups = this["Right"];
                        break;
                    case DockPosition.Top:
                        groups = this["Top"];
                        break;
                    case DockPosition.Bottom:
                        groups = this["Bottom"];
                        break;
                    default:
                        groups = this["Left"];
                        break;
                }

                // The new group shares the tab strip of the side collection it joins.
                group.TabStrip = groups.TabStrip;
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].DockState = DockState.AutoHide;
                    group.Tabs.Add(new AutoHideTab((Control)list[i]));
                }
                groups.Add(group);
                this.DockingSite.Focus();
            }
        }

        private void LoadFromXmlCore(XmlDockingManager xmlManager)
        {
            this.SuspendLayout();
            // The designer host is fetched only in design mode; it stays null otherwise and is
            // used only under the same DesignMode check.
            IDesignerHost host = null;
            if (this.DesignMode)
            {
                host = (IDesignerHost)this.Site.GetService(typeof(IDesignerHost));
            }
            // The new layout is deserialized before the current sites are torn down, so a
            // deserialization failure leaves the existing layout in place. The first returned site
            // holds the primary layout and every later one describes a floating window.
            List<IDockingSite> sites = xmlManager.Deserialize(this, host);

            // we need to reverse in order to close the secondary containers 
            // and then the Nodes will update themselves - thus not resulting 
            // in exception
            while (dockingSites.Count > 1)
            {
                // This branch does not shrink the list itself, so the loop ends only if disposing
                // the FloatContainer takes its site out of dockingSites; the other branch disposes
                // the site and removes index 1 directly.
                FloatContainer fc = (dockingSites[1] as DockSite).Parent as FloatContainer;
                if (fc != null)
                {
                    fc.Dispose();
                }
                else
                {
                    (dockingSites[1] as DockSite).Dispose();
                    dockingSites.RemoveAt(1);
                }
            }
            // just in case someone does not close the FloatForm;
            DockingSites.RemoveAll(delegate(IDockingSite site) { return site != this.PrimarySite; });

            if ((sites.Count > 0) && (sites[0] is DockSite))
            {
                // In designer loads, DockPanels in the primary site whose ID does not appear
                // anywhere in the loaded tree are removed. In design mode they are also destroyed
                // through the designer host. Matching is by ID only, not by reference.
                if (LoadFromDesigner)
                {
                    foreach (IDockable window in this.PrimarySite.ManagedDockables)
                    {
                        if (window is DockPanel)
                        {
                            bool inLayout = false;
                            List<IDockable> dockables = new List<IDockable>();
                            this.GetDockablesFromTree((sites[0] as DockSite).RootNode,
                                dockables);
                            foreach (IDockable item in dockables)
                            {
                                if (item.ID == window.ID)
                                {
                                    inLayout = true;
                                }
                            }

                            if (!inLayout)
                            {
                                (this.PrimarySite as DockSite).Remove(window, false);
                                if (this.DesignMode && window is IComponent)
                                {
                                    host.DestroyComponent((IComponent)window);
                                }

                            }
                        }
                    }
                }
                // Existing auto-hide groups are cleared before the primary tree is loaded so that
                // groups from the old layout do not remain next to the new ones.
                this.AutoHideClear();
                DockingSite.LoadState(((DockSite)sites[0]).RootNode);
                DockingSite.RebuildSite();
            }

            Form parent = this.FindForm();
            int offset = 100;
           
            // Floating sites are not recreated in design mode. Each one gets its own
            // FloatContainer owned by the hosting form.
            for (int siteIndex = 1; siteIndex < sites.Count && !this.DesignMode; siteIndex++)
            {
                // The size falls back to 200x200 when the site has no dockables.
                Size s = new Size(DEFAULT_PANEL_SIZE, DEFAULT_PANEL_SIZE);
                FloatContainer fl = new FloatContainer(this);
                fl.Owner = parent;
                fl.InitializeSite((DockSite)sites[siteIndex]);
                fl.DockingSite.LoadState(((DockSite)sites[siteIndex]).RootNode);
                ((DockSite)fl.DockingSite).RebuildSite();
                if (((DockSite)fl.DockingSite).ManagedDockables.Count > 0)
                {
                    // The first dockable's PreferredFloatSize replaces the 200x200 default
                    // whenever the site has any dockables.
                    s = ((DockSite)fl.DockingSite).ManagedDockables[0].PreferredFloatSize;
                }

                Point p = ((DockSite)sites[siteIndex]).Location;
                // A saved location of Point.Empty counts as unset and is cascaded instead. The
                // offset grows on every pass, even for sites with a saved location, so the sites
                // at index 1 and 2 would get (100,100) and (120,120).
                if (p == Point.Empty)
                {
                    p = new Point(offset, offset);
                }
                fl.Bounds = new Rectangle(p, s);
                // A site without a "Visible" entry is shown; one whose entry is false is created
                // but left hidden. The stored value must be a bool or the cast throws.
                if (((DockSite)sites[siteIndex]).Hashtable.ContainsKey("Visible"))
                {
                    if ((bool)((DockSite)sites[siteIndex]).Hashtable["Visible"])
                    {
                        fl.Show();
                    }
                }
                else
                {
                    fl.Show();
                }
                offset += 20;
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// The traversal is post-order: the left subtree, then the right subtree, then the node's
        /// own dockables.
        /// </summary>
        private void GetDockablesFromTree(BinaryNode<LayoutList> node, List<IDockable> dockables)
        {
            if (node != null)
            {
                this.GetDockablesFromTree(node.Left, dockables);
                this.GetDockablesFromTree(node.Right, dockables);
                foreach (IDockable item in node.Value)
                {
                    dockables.Add(item);
                }

            }
        }

        public string GetTreeXml()
        {
            StringBuilder stringBuilder = new StringBuilder();
            StringWriter writer = new StringWriter(stringBuilder);
            XmlDockingManager xmlDockingManager = new XmlDockingManager(this);
            XmlSerializer serializer = new XmlSerializer(typeof(XmlDockingManager));

            // Serialize the docking manager to XML
            serializer.Serialize(writer, xmlDockingManager);
            writer.Close();
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Unlike LoadXML, this leaves ProcessEvents as it is, so tab events can fire during the
        /// rebuild.
        /// </summary>
        public void SetTreeXml(string xmlContent)
        {
            StringReader reader = new StringReader(xmlContent);
            XmlSerializer deserializer = new XmlSerializer(typeof(XmlDockingManager));
            LoadFromXmlCore(deserializer.Deserialize(reader) as XmlDockingManager);
            this.OnLayoutLoaded();
        }

       /// <summary>
        /// Used to determine when the control has been loaded automatically at runtime or 
        /// by the form designer.
        /// </summary>
        internal bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }
            set
            {
                this.isInitialized = value;
            }
        }

        /// <summary>
        /// Notifies when the docking layout has just been saved to a file
        /// </summary>
        private void OnLayoutSaved()
        {
            if (layoutSaved != null)
            {
                layoutSaved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notifies when the docking layout has just been loaded from file
        /// </summary>
        private void OnLayoutLoaded()
        {
            if (layoutLoaded != null)
            {
                layoutLoaded(this, EventArgs.Empty);
            }
        }
        #endregion
	
		#region Overrides

        // The form whose FormClosed is handled; by OnParentChanged, ParentForm is already the new one.
        private Form parentForm;

        protected override void OnParentChanged(EventArgs e)
        {
            if (parentForm != null)
            {
                // The handler is detached from the previous form before base.OnParentChanged, so a
                // reparented manager never listens to two forms.
                parentForm.FormClosed -= ParentFormClosed;
            }
            base.OnParentChanged(e);
            parentForm = ParentForm;
            if (parentForm != null)
            {
                parentForm.FormClosed += ParentFormClosed;
            }
        }

        private void ParentFormClosed(object sender, FormClosedEventArgs e)
        {
            if (ParentForm != null)
            {
                ParentForm.FormClosed -= ParentFormClosed;
            }
            // Once the hosting form closes, the quick access manager is taken out of the
            // application's message filters.
            Application.RemoveMessageFilter(this.accessManager);
        }

		/// <summary>
		/// Overridden. Shouldn't be called explicitly
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
			SetAutoHideBackColor(this.BackColor);
		}

		/// <summary>
		/// Overridden. Shouldn't be called explicitly
		/// </summary>
		/// <param name="e">Event arguments</param>
        protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout (e);
		}	
	
		#endregion
	
		#region Non-Public Helpers
		/// <summary>
		/// The hosting form must exist, or FindForm().AddOwnedForm throws. The default position is
		/// half the working area's width and height, for example (960,520) on a 1920x1040 area.
		/// </summary>
		internal IDockingSite CreateFloatingSite(Size size)
		{
			FloatContainer fc = new FloatContainer(this);
			fc.CreateControl();
			FindForm().AddOwnedForm(fc); // to work correctly with minimizebox
			fc.ClientSize = size;
			Rectangle workingArea = SystemInformation.WorkingArea;
			Point position = new Point(workingArea.Width / 2, workingArea.Height / 2);

			if (dockingSites.Count > 0)
			{
				// When the last registered site floats in its own form, the new container is
				// offset 20 pixels right and down from that form. Because it is then added at the
				// end of the list, the next call cascades from it.
				DockSite top = dockingSites[dockingSites.Count - 1] as DockSite;
				Control c = top;
				if ((c != null) && (c != this.PrimarySite))
				{
					Form f = c.FindForm();
					if (f != null)
					{
						Point p = f.Location;
						position = new Point(p.X + 20, f.Location.Y + 20);
					}
				}
			}
			fc.SetDesktopLocation(position.X, position.Y);
			fc.Visible = true;
			fc.Activate();
			DockingSites.Add(fc.DockingSite);
			return fc.DockingSite;
		}
		#endregion
	
		#region ISupportIntialize Members

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
			// IsInitialized is set before the stored layout is applied. The TDI container flag is
			// read back afterwards because loading the layout can change it on the site.
			IsInitialized = true;
			if (!string.IsNullOrEmpty(layoutTree))
			{
				SetTreeXml(layoutTree);
			}
			tdiContainerVisible = this.DockingSite.TdiContainerVisible;
			// The MDI controller exists only while AutoDetectMdiChildForms is true, so it finishes
			// initialization only in that case.
			if ((AutoDetectMdiChildForms && (this.mdiController != null)))
			{
				this.mdiController.EndInit();
			}
			
		}

		#endregion
	
		#region IDockManager Members

        /// <summary>
        /// Dock an IDockable to a certain place of reference
        /// </summary>
        /// <param name="dockable">The dockable, that is to be inserted in the docking layout.</param>
        /// <param name="dockPosition">The position, where the Dockable is going to be dockked at.</param>
		public void SetDock(IDockable dockable, DockPosition dockPosition)
		{
			if (!AllowDocking)
			{
				return;
			}
			// A dockable that belongs to a different site is taken out of it first, which requires
			// that site to be a DockSite. When AllowDocking is false the call does nothing and
			// raises no event.
			if ((dockable.DockingSite != null) && (dockable.DockingSite != DockingSite))
			{
				(dockable.DockingSite as DockSite).Remove(dockable, false);
			}
			this.DockingSite.SetDock(dockable, dockPosition);
		}

        /// <summary>
        /// Dock an IDockable to a certain place of reference
        /// </summary>
        /// <param name="dockable">The dockable, that is to be inserted in the docking layout.</param>
        /// <param name="host">The dockable that will take the place of the Host.</param>
        /// <param name="dockPosition">The position, where the Dockable is going to be dockked at.</param>
        public void SetDock(IDockable dockable, IDockable host, DockPosition dockPosition)
		{
			if (!AllowDocking)
			{
				return;
			}
			if ((dockable.DockingSite != null) && (dockable.DockingSite != DockingSite))
			{
				(dockable.DockingSite as DockSite).Remove(dockable, false);
			}
			this.DockingSite.SetDock(dockable, host, dockPosition);
		}

        /// <summary>
        /// Dock an IDockable to a certain place of reference
        /// </summary>
        /// <param name="dockable">The dockable, that is to be inserted in the docking layout.</param>
        /// <param name="site">The new site where the Dockable is going to be dockked to.</param>
        /// <param name="dockPosition">The position, where the Dockable is going to be dockked at.</param>
        public void SetDock(IDockable dockable, IDockingSite site, DockPosition dockPosition)
		{
			if (!AllowDocking)
			{
				return;
			}
			if ((dockable.DockingSite != null) && (dockable.DockingSite != site))
			{
				(dockable.DockingSite as DockSite).Remove(dockable, false);
			}
			site.SetDock(dockable, dockPosition);
		}

        /// <summary>
        /// Dock an IDockable to a certain place of reference
        /// </summary>
        /// <param name="dockable">The dockable, that is to be inserted in the docking layout.</param>
        /// <param name="site">The new site where the Dockable is going to be dockked to.</param>
        /// <param name="host">The child dockable of the site that the new Dockable is going to be dockked to.</param>
        /// <param name="dockPosition">The position, where the Dockable is going to be dockked at.</param>
        public void SetDock(IDockable dockable, IDockingSite site, IDockable host, DockPosition dockPosition)
        {
            if (!AllowDocking)
            {
                return;
            }
            if ((dockable.DockingSite != null) && (dockable.DockingSite != site))
            {
                (dockable.DockingSite as DockSite).Remove(dockable, false);
            }
            site.SetDock(dockable, host, dockPosition);
        }

        /// <summary>
        /// Floats a dockable window.
        /// </summary>
        /// <param name="dockable">The IDocable that is to be floated.</param>
        public void Float(IDockable dockable)
		{
			if (!AllowFloating)
			{
				return;
			}
			// A dockable with no site is ignored, and its current site must be a DockSite.
			if (dockable.DockingSite != null)
			{
				(dockable.DockingSite as DockSite).Float(dockable);
			}
		}

        /// <summary>
        /// Floats a dockable window with certain parameters.
        /// </summary>
        /// <param name="dockable">The IDockable that is going to be floated.</param>
        /// <param name="position">The position, where the WizardForm is going to be drawn.</param>
        /// <param name="size">The size of the floated IDockable.</param>
        public void Float(IDockable dockable, Point position, Size size)
		{
			if (!AllowFloating)
			{
				return;
			}
			if (dockable.DockingSite != null)
			{
				(dockable.DockingSite as DockSite).Float(dockable, position, size);
			}
		}

        /// <summary>
        /// Floats a dockable window with certain parameters.
        /// </summary>
        /// <param name="dockable">The IDockable that is going to be floated.</param>
        /// <param name="screenBounds">The position and size of the floated dockable.</param>
        public void Float(IDockable dockable, Rectangle screenBounds)
		{
			if (!AllowFloating)
			{
				return;
			}
			if (dockable.DockingSite != null)
			{
				(dockable.DockingSite as DockSite).Float(dockable, screenBounds);
			}
		}
	   
		/// <summary>
		/// Makes a docking window visible if its data context is non-null and removes the 
		/// window from its parent node (if the latter is a DockableGroupCollection).
		/// </summary>
		public void Show(IDockable dockable)
		{
			// Showing is not gated by any Allow flag.
			if (dockable.DockingSite != null)
			{
				dockable.DockingSite.Show(dockable);
			}
		}

        /// <summary>
        /// Causes the specified dockable to disappear and its parent to regroup its layout.
        /// </summary>
        public void Hide(IDockable dockable)
		{
			if (!AllowHiding)
			{
				return;
			}
			if (dockable.DockingSite != null)
			{
				dockable.DockingSite.Hide(dockable);
			}
		}

        /// <summary>
        /// Causes the specified dockable to disappear and its parent to regroup its layout.
        /// </summary>
        /// <param name="autoHide">Boolean value, signifying auto hiding abilities</param>
        public void Hide(IDockable dockable, bool autoHide)
		{
			if (!AllowHiding)
			{
				return;
			}
			if (dockable.DockingSite != null)
			{
				dockable.DockingSite.Hide(dockable, autoHide);
			}
	   
		}

		
        /// <summary>
        /// Removes the dockable programmatically from the Docking design-time taskbar.
        /// </summary>
        /// <param name="dockable">The IDockable, that will be removed.</param>
        public void Remove(IDockable dockable)
		{
			if (dockable.DockingSite != null)
			{
				dockable.DockingSite.Remove(dockable);
			}
		}

        /// <summary>
        /// Creates a new FloatContainer
        /// </summary>
        /// <returns>The newly created IDockingSite</returns>
        public virtual IDockingSite CreateFloatingSite()
        {
            Rectangle workingArea = SystemInformation.WorkingArea;
            Point position = new Point(workingArea.Width / 2, workingArea.Height / 2);
            return this.CreateFloatingSite(null, position, FloatContainer.StartupSize);
        }

        /// <summary>
        /// Creates a new FloatContainer
        /// </summary>
        /// <param name="dockable">The IDockable to be docked in the container</param>
        /// <param name="screenBounds">The location and the size of the FloatContainer</param>
        /// <returns>The newly created IDockingSite</returns>
        public virtual IDockingSite CreateFloatingSite(IDockable dockable, Rectangle screenBounds)
        {
            return this.CreateFloatingSite(dockable, screenBounds.Location, screenBounds.Size);
        }

        /// <summary>
        /// Creates a new FloatContainer
        /// </summary>
        /// <param name="dockable">The IDockable to be docked in the container</param>
        /// <param name="position">Specifies the location of the new container</param>
        /// <param name="size">Specifies the size of the new container</param>
        /// <returns>The newly created IDockingSite</returns>
        public virtual IDockingSite CreateFloatingSite(IDockable dockable,
            Point position, Size size)
        {
            FloatContainer fc = new FloatContainer(this);
            fc.CreateControl();
            FindForm().AddOwnedForm(fc); // to work correctly with minimizebox

            // The site is registered before sizing and showing.
            DockingSites.Add(fc.DockingSite);
            // The size is chosen in this order: the explicit size, then the bounds of a
            // LayoutList, then the dockable's preferred float size, then its control size, then
            // FloatContainer.StartupSize.
            if (size != Size.Empty)
            {
                fc.ClientSize = size;
            }
            else if (dockable is LayoutList)
            {
                fc.ClientSize = (dockable as LayoutList).Bounds.Size;
            }
            else if ((dockable != null) && (!dockable.PreferredFloatSize.IsEmpty))
            {
                fc.ClientSize = dockable.PreferredFloatSize;
            }
            else if (dockable is Control)
            {
                fc.ClientSize = (dockable as Control).Size;
            }
            else
            {
                fc.ClientSize = FloatContainer.StartupSize;
            }

            fc.SetDesktopLocation(position.X, position.Y);
            fc.Visible = true;
            fc.Activate();
            return fc.DockingSite;
        }

        /// <summary>
        /// Disposes the specified IDockingSite
        /// </summary>
        /// <param name="site">The IDockingSite to be disposed</param>
        /// <returns>Boolean value</returns>
        public virtual bool DisposeFloatingSite(IDockingSite site)
        {
            // Only a registered site is unregistered and has its form closed; the result is false
            // in every case.
            if (DockingSites.Contains(site))
            {
                DockingSites.Remove(site);
                Control c = site as Control;

                if (c != null)
                {
                    Form form = c.FindForm();
                    if (form != null)
                    {
                        form.Close();
                    }
                }
            }
            return false;
        }
		#endregion
	
		#region Events

        private static readonly object DockTabChangedEventKey;
        private static readonly object DockTabChangingEventKey;
        
        /// <summary>
        /// Event that notifies when the docking state of an IDockable changes.
        /// </summary>
		public event DockingChangedEventHandler DockingStateChanged
        {
            add
            {
                base.Events.AddHandler(DockingStateChangedEventKey, value);
            }
            remove
            {
                base.Events.RemoveHandler(DockingStateChangedEventKey, value);
            }
        }

		/// <summary>
		/// Raises the DockingStateChanged event.
		/// </summary>
		/// <param name="e">DockingChangedEventArgs.</param>
		protected virtual void OnDockingStateChanged(object sender, DockingChangedEventArgs e)
		{
			// The handler is read once into a local, so handlers added or removed during the call
			// do not change this raise.
			DockingChangedEventHandler handler = this.Events[DockingStateChangedEventKey] as DockingChangedEventHandler;
			if(handler != null)
                handler(sender, e);
		}

        /// <summary>
        /// Event that notifies when the docking state of an IDockable changes.
        /// </summary>
        public event DockingChangingEventHandler DockingStateChanging
        {
            add
            {
                base.Events.AddHandler(DockingStateChangingEventKey, value);
            }

            remove
            {
                base.Events.RemoveHandler(DockingStateChangingEventKey, value);
            }
        }

        /// <summary>
        /// Raises the DockingStateChanging event.
        /// </summary>
        /// <param name="e">DockingChangingEventArgs.</param>
        protected virtual void OnDockingStateChanging(object sender, DockingChangingEventArgs e)
        {
            DockingChangingEventHandler handler = this.Events[DockingStateChangingEventKey] as DockingChangingEventHandler;
            if (handler != null)
                handler(sender, e);
        }

        public event DockTabChangedEventHandler DockTabChanged
        {
            add
            {
                base.Events.AddHandler(DockTabChangedEventKey, value);
            }
            remove
            {
                base.Events.RemoveHandler(DockTabChangedEventKey, value);
            }
        }

        public event DockTabChangingEventHandler DockTabChanging
        {
            add
            {
                base.Events.AddHandler(DockTabChangingEventKey, value);
            }

            remove
            {
                base.Events.RemoveHandler(DockTabChangingEventKey, value);
            }
        }

        protected virtual void OnDockTabChanged(object sender, DockTabChangedEventArgs e)
        {
            DockTabChangedEventHandler handler = this.Events[DockTabChangedEventKey] as DockTabChangedEventHandler;
            if (handler != null)
                handler(sender, e);
        }

        internal void RaiseDockTabChanged(DockTabChangedEventArgs e)
        {
            // Tab events are gated by ProcessEvents, but the docking state events are not.
            if (ProcessEvents)
            {
                this.OnDockTabChanged(this, e);
            }
        }

        protected virtual void OnDockTabChanging(object sender, DockTabChangingEventArgs e)
        {
            DockTabChangingEventHandler handler = this.Events[DockTabChangingEventKey] as DockTabChangingEventHandler;
            if (handler != null)
                handler(sender, e);
        }

        internal void RaiseDockTabChanging(DockTabChangingEventArgs e)
        {
            if (ProcessEvents)
            {
                this.OnDockTabChanging(this, e);
            }
        }

		#endregion

		#region Public properties

		/// <summary>
		/// Collection containing the IDockingSites (workspace + floats)
		/// </summary>
		[Browsable(false)]
		public virtual List<IDockingSite> DockingSites
		{
			get
			{
				return this.dockingSites;
			}
		}

        /// <summary>
		/// The design-time workspace DockSite.
		/// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public IDockingSite PrimarySite
		{
			get
			{
				return this.DockingSite;
			}
		}

		/// <summary>
		/// Internal.Docking implementation of IDragManager.
		/// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDragManager DragManager
		{
			set
			{
				if (value != null)
				{
					// Null is ignored, so dragManager always stays non-null once the constructor
					// has set it.
					this.dragManager = value;
				}
			}
			get
			{
				return this.dragManager;
			}
		}

        /// <summary>
        /// Flag that indicates if docking hints are used to allow for easy docking.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether docking hints are provided for easy docking.")]
        public bool EnableDockingGuides
        {
            get
            {
                return enableDockingGuides;
            }
            set
            {
                enableDockingGuides = value;
            }
        }

        /// <summary>
        /// Flag that indicates if an window that is docked in the docking panel can be removed from there.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether docked IDockables can become floating.")]
        public bool AllowFloating
        {
            get
            {
                return this.allowFloating;
            }

            set
            {
                this.allowFloating = value;
            }
        }

        /// <summary>
        /// Flag that indicates if windows can be hidden by displaying or removing the hide glyph
        /// and the "Hide" option from the context menu.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
         [Category("Behavior")]
        [Description("Indicates whether IDockables can be hidden by displaying or removing the hide glyph and the \"Hide\" option from the context menu.")]
        public bool AllowHiding
        {
            get
            {
                return this.allowHiding;
            }

            set
            {
                this.allowHiding = value;
            }
        }

        /// <summary>
        /// Flag that indicates if floating windows can be docked.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
         [Category("Behavior")]
        [Description("Indicates whether floating IDockables can become docked, as well as preventing currently docked IDockables from being docked in another location. ")]
        public bool AllowDocking
        {
            get
            {
                return this.allowDocking;
            }

            set
            {
                this.allowDocking = value;
            }
        }

        /// <summary>
        /// Flag that indicates if windows can be dragged around.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
         [Category("Behavior")]
        [Description("Indicates whether draging is allowed. Tool windows cannot be drag if set to false.")]
        public bool AllowDrag
        {
            get
            {
                return this.allowDrag;
            }

            set
            {
                this.allowDrag = value;
            }
        }

        [Browsable(false)]
        public bool IsDesignMode
        {
            get
            {
                return this.DesignMode;
            }
        }

		/// <summary>
		/// The currently managed dockables.
		/// </summary>
		/// <param name="state">The state of the dockables that must be returned.</param>
		/// <returns>Returns a collection containing the dectected dockables.</returns>
        public DockableWindowCollection GetManagedDockables(DockState state)
		{
			DockableWindowCollection dwc = new DockableWindowCollection();
            for (int i = 0; i < DockingSites.Count; i++)
            {
                for (int j = 0; j < DockingSites[i].ManagedDockables.Count; j++)
                {
                    DockState dst = DockingSites[i].ManagedDockables[j].DockState;
                    // The state is used as a flag mask, and a dockable is included when all of its
                    // state bits lie within it. For example, Docked|Floating returns both docked
                    // and floating dockables.
                    if ((state & dst) == dst)
                    {
                        dwc.Add(DockingSites[i].ManagedDockables[j]);
                    }
                }
            }
            // Auto-hide dockables are added whenever the mask contains AutoHide, without checking
            // their own DockState.
            if (((state & DockState.AutoHide) == DockState.AutoHide) && (AutoHideDockables != null))
            {
                for (int i = 0; i < this.AutoHideDockables.Length; i++)
                {
                    if (AutoHideDockables[i] is IDockable)
                    {
                        dwc.Add((IDockable)AutoHideDockables[i]);
                    }
                }
            }

			return dwc;
		}

		/// <summary>
		/// The currently managed dockables.
		/// </summary>
		/// <returns>Returns a collection containing the dectected dockables.</returns>
        public DockableWindowCollection GetManagedDockables()
		{
			DockableWindowCollection dwc = new DockableWindowCollection();
			// No filtering is done here: every site's dockables are added first, then the
			// auto-hide ones.
			for (int i = 0; i < DockingSites.Count; i++)
			{
				dwc.AddRange(DockingSites[i].ManagedDockables);
			}
			if (AutoHideDockables != null)
			{
				for (int i = 0; i < this.AutoHideDockables.Length; i++)
				{
					if (AutoHideDockables[i] is IDockable)
					{
						dwc.Add((IDockable)AutoHideDockables[i]);
					}
				}
			}
			return dwc;
		}


        /// <summary>
		/// Gets or sets the currently active document.
		/// </summary>
		[Browsable(false)]
		public IDockable ActiveDocument
		{
			get
			{
				return (this.PrimarySite as DockSite).ActiveDocument;
			}
            set
            {
                (this.PrimarySite as DockSite).ActiveDocument = value;
            }
		}

        /// <summary>
        /// Closes all documents.
        /// </summary>
		public void CloseAllDocuments()
		{
			(this.PrimarySite as DockSite).CloseAllDocuments();
		}

        /// <summary>
        /// Closes all documents.
        /// </summary>
        /// <param name="excludeWindow">The dockable to exclude from the closing process.</param>
		public void CloseAllDocuments(IDockable excludeWindow)
		{
			(this.PrimarySite as DockSite).CloseAllDocuments(excludeWindow);
		}

        /// <summary>
        /// Closes all documents.
        /// </summary>
        /// <param name="removeDocumentContainer">Removes the parent container of the documents.</param>
        public void CloseAllDocuments(bool removeDocumentContainer)
        {
            (this.PrimarySite as DockSite).CloseAllDocuments(removeDocumentContainer);
        }

        /// <summary>
        /// This method closes the specified document.
        /// </summary>
        /// <param name="window">The IDockable document that will be closed.</param>
        public void CloseDocument(IDockable window)
        {
            (this.PrimarySite as DockSite).CloseDocument(window);
        }


        /// <summary>
		/// The DockableWindowCollection of the managed documents.
		/// </summary>
        [Browsable(false)]
        public DockableWindowCollection Documents
		{
			get
			{
				return (this.PrimarySite as DockSite).Documents;
			}
		}

        /// <summary>
        /// For internal use.
        /// </summary>
        public void MoveToNextTabGroup(IDockable window)
        {
            (this.PrimarySite as DockSite).MoveToNextTabGroup(window);
        }

        /// <summary>
        /// For internal use.
        /// </summary>
        public void MoveToPreviousTabGroup(IDockable window)
        {
            (this.PrimarySite as DockSite).MoveToPreviousTabGroup(window);
        }

        public bool NewHorizontalTabGroup(IDockable window)
        {
            return (this.PrimarySite as DockSite).NewHorizontalTabGroup(window);
        }

        public bool NewVerticalTabGroup(IDockable window)
        {
            return (this.PrimarySite as DockSite).NewVerticalTabGroup(window);
        }
	   
        /// <summary>
		/// Docks an IDockable window in the central panel.
		/// </summary>
        public void SetDocument(IDockable window)
		{
			this.PrimarySite.SetDocument(window);
		}

        /// <summary>
        /// Removes an IDockable window from the central panel.
        /// </summary>
        /// <param name="window"></param>
        public void RemoveDocument(IDockable window)
        {
            (this.PrimarySite as DockSite).RemoveDocument(window);
        }

        /// <summary>
        /// Flag that indicates if the tabbed document context menu will be visible.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
         [Category("Behavior")]
        [Description("Indicates whether the tabbed document context menu will be visible.")]
        public bool TdiContextMenuVisible
        {
            get
            {
                return this.tdiContextMenuVisible;
            }

            set
            {
                this.tdiContextMenuVisible = value;
            }
        }

        /// <summary>
        /// Flag that indicates if the tabbed document active dropdown menu will be visible.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether the tabbed document active dropdown menu will be visible.")]
        public bool TdiActiveMenuVisible
        {
            get
            {
                return this.tdiActiveMenuVisible;
            }

            set
            {
                this.tdiActiveMenuVisible = value;
                // Forces a layout pass so the document strip reflects the new setting right away.
                if ((this.PrimarySite as Control) != null)
                {
                    (this.PrimarySite as Control).PerformLayout();
                }
            }
        }

        /// <summary>
        /// Flag that indicates if the tabbed document close button is visible.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether the tabbed document close button will be visible.")]
        public bool TdiCloseButtonVisible
        {
            get
            {
                return this.tdiCloseButtonVisible;
            }

            set
            {
                this.tdiCloseButtonVisible = value;
                if ((this.PrimarySite as Control) != null)
                {
                    (this.PrimarySite as Control).PerformLayout();
                }
            }
        }

        /// <summary>
        /// This stays false until EndInit or the setter copies the site's value.
        /// </summary>
        bool tdiContainerVisible = false;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [Browsable(true)]
         [Category("Behavior")]
        [Description("Indicates whether the tabbed document main container initially will be visible.")]
        public bool TdiContainerVisible
        {
            get
            {
                return this.tdiContainerVisible;
            }

            set
            {
                // The value is read back from the site, so this property holds whatever the site
                // actually accepted.
                this.DockingSite.TdiContainerVisible = value;
                this.tdiContainerVisible = this.DockingSite.TdiContainerVisible;
            }
        }

        /// <summary>
        /// A value between 0 and 1 which represents the opacity of
        /// the rectangle, that represents the position of the 
        /// dockable during its OnDrag.
        /// </summary>
        [DefaultValue(0.50)]
        [Browsable(true)]
        [Category("Behavior")]
        [TypeConverter(typeof(OpacityConverter))]
        public double DragDockOpacity
        {
            get
            {
                return this.dragDockOpacity;
            }
            set
            {
                // Values outside the range are clamped, so 1.5 becomes 1.0 and -0.2 becomes 0.0.
                // NaN fails both comparisons and is stored unchanged.
                if (value > 1.0)
                {
                    value = 1;
                }
                else if (value < 0.0)
                {
                    value = 0.0;
                }
                this.dragDockOpacity = value;
            }
        }

        double dragDockOpacity = 0.5;

        /// <summary>
        /// If true, then the quick navigator dialog will appear when pressing CTRL+Tab
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Indicates whether whether quickBrowser - a IDockable selection dialog that can be accessed by pressing CTRL+TAB - should appear or not.")]
        public bool UseQuickNavigator
        {
            get
            {
                return this.quickNavigatorDialog;
            }
            set
            {
                this.quickNavigatorDialog = value;
            }
        }

		private EventHandler layoutSaved;
		/// <summary>
		/// Occurs when the docking layout is saved to file 
		/// </summary>
		[Description("Occurs when the docking layout is saved to file")]
		[Category("Action")]
		public event EventHandler LayoutSaved
		{
			// A synchronized instance accessor locks on this DockingManager while the delegate
			// field is combined or removed.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				layoutSaved += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				layoutSaved -= value;
			}
		}

		private EventHandler layoutLoaded;
		
        /// <summary>
		/// Occurs when the docking layout is loaded from file 
		/// </summary>
		[Description("Occurs when the docking layout is loaded from file")]
		[Category("Action")]
		public event EventHandler LayoutLoaded
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				layoutLoaded += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				layoutLoaded -= value;
			}
		}

		/// <summary>
		/// Resets the entire docking engine.
		/// </summary>
		public void Reset()
		{
			this.SuspendLayout();
			this.AutoHideClear();
			if (this.PrimarySite != null)
			{
				DockableWindowCollection dwc = (this.PrimarySite as DockSite).ManagedDockables;
				// Each pass removes the first dockable from the primary site and from this
				// collection, so the loop ends when the collection is empty.
				while (dwc.Count > 0)
				{
					(this.PrimarySite as DockSite).Remove(dwc[0]);
					dwc.RemoveAt(0);
				}
			}
			while (dockingSites.Count > 1)
			{
				DockSite dsite = dockingSites[1] as DockSite;
				
				if (dsite != null)
				{
					FloatContainer fc = dsite.Parent as FloatContainer;
					if (fc != null)
					{
						fc.Dispose();
					}
					else
					{
						dsite.Dispose();
						dockingSites.RemoveAt(1);
					}
				}
			}
			// Dockables are taken out of the list before they are disposed, in reverse order.
			// Every one of them must implement IDisposable, or the cast yields null and the call
			// throws.
			for (int i = managedDockables.Count - 1; i >= 0; i--)
			{
				IDockable window = managedDockables[i];
				managedDockables.RemoveAt(i);
				(window as IDisposable).Dispose();

			}
			this.ResumeLayout();
		}

		/// <summary>
		/// Saves the docking settings to an XML file.
		/// </summary>
		/// <param name="fileName">Specifies the file name of the Xml file that
		/// will store the information.</param>
		public void SaveXML(string fileName)
		{
			// The writer is closed in finally even when serialization throws. In that case the
			// exception propagates and LayoutSaved is not raised.
			XmlTextWriter xmlWriter = new XmlTextWriter(fileName, Encoding.UTF8);
			try
			{
				XmlDockingManager xmlDockingManager = new XmlDockingManager(this);
				XmlSerializer serializer = new XmlSerializer(typeof(XmlDockingManager));
				serializer.Serialize(xmlWriter, xmlDockingManager);
			}
			finally
			{
				xmlWriter.Close();
			}
			OnLayoutSaved();
		}


		/// <summary>
		/// Loads the docking settings from the specified Xml file and rebuilds
		/// the docking configuration appropriately.
		/// </summary>
		/// <param name="fileName">The path to the Xml that stores the docking
		/// settings.</param>
        public void LoadXML(string fileName)
        {
            // ProcessEvents is false for the whole load, so RaiseDockTabChanging and
            // RaiseDockTabChanged stay silent while the tree is rebuilt. The finally block sets it
            // back to true even if deserialization or loading throws.
            long startTicks = DateTime.Now.Ticks;
            ProcessEvents = false;
            XmlTextReader reader = new XmlTextReader(fileName);
            try
            {
                // With no resolver, external resources referenced by the file are not fetched
                // during parsing.
                reader.XmlResolver = null;
                XmlSerializer serializer = new XmlSerializer(typeof(XmlDockingManager));
                XmlDockingManager xdm = serializer.Deserialize(reader) as XmlDockingManager;
                // The file is closed before the layout is rebuilt. The Close in finally covers the
                // path where Deserialize throws first.
                reader.Close();
                this.LoadFromXmlCore(xdm);
                // LayoutLoaded is raised only after a load that did not throw.
                OnLayoutLoaded();
            }
            finally
            {
                reader.Close();
                ProcessEvents = true;
            }
            Console.WriteLine(new TimeSpan(DateTime.Now.Ticks - startTicks).TotalMilliseconds);
        }

        /// <summary>
        /// Used internally by inner designers
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
        public string LayoutTree
        {
            // The getter serializes the live layout on every read, while the setter only stores
            // the text. A value that has been set is applied in EndInit, so reading this property
            // back before then returns the current layout, not the stored string.
            get { return this.GetTreeXml(); }
            set { this.layoutTree = value; }
        }

        string layoutTree = string.Empty;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DockSite PrimarySiteComponent
        {
            get
            {
                return this.DockingSite;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DockLayout
        {
            get { return this.GetTreeXml(); }
            // Unlike LayoutTree, this setter rebuilds the layout immediately.
            set { this.SetTreeXml(value); }
        }


        [Category("StyleSheet")]
        [Description("Gets or sets theme name.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Editor("Telerik.WinControls.Docking.Design.DockThemeNameEditor, Telerik.WinControls.UI.Design, Version=2010.2.10.0914, Culture=neutral, PublicKeyToken=5bb2a467cbec794e", typeof(UITypeEditor))]
        public string ThemeName
        {
            get
            {
                return this.themeName;
            }
            set
            {
                this.themeName = value;

                // Only RadControls that are direct children of each DockSite receive the theme;
                // nested controls and sites created later are not updated here.
                for (int i = 0; i < this.DockingSites.Count; i++)
                {
                    DockSite ds = DockingSites[i] as DockSite;
                    if (ds != null)
                    {
                        for (int j = 0; j < ds.Controls.Count; j++)
                        {
                            RadControl rc = ds.Controls[j] as RadControl;
                            if (rc != null)
                            {
                                rc.ThemeName = this.themeName;
                            }
                        }
                    }
                }
                this.AutoHideThemeName = this.themeName;
                DragDockManager dragDockManager = this.dragManager as DragDockManager;
                if (dragDockManager != null)
                {
                    dragDockManager.ThemeName = this.themeName;
                }
            }
        }
        #endregion
     
        #region SplitPanel
        [Browsable(true)]
        [Description("Determines if the splitters can move.")]
        [Category("Layout")]
        [DefaultValue(false)]
        public bool FixedSplitters
        {
            get { return this.fixedSplitters; }
            set { this.fixedSplitters = value; }
        }
        #endregion

        #region MDI Support
        
        private MdiController mdiController;

        
        internal MdiController MdiControllerInternal
        {
            get
            {
                return mdiController;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the docking manager automatically detects
        /// and adds MDI child windows to documents.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Allows DockingManager to automatically take control of MDI child windows of parent form.")]
        [DefaultValue(false)]
        public bool AutoDetectMdiChildForms
        {
            get { return this.autoDetectMdiChildForms; }
            set
            {
				// Only an actual change acts: true creates a new controller, and false disposes
				// the existing one and drops it.
				if (value != this.autoDetectMdiChildForms)
				{
					this.autoDetectMdiChildForms = value;
					if (value)
					{
						this.mdiController = new MdiController(this);
					}
					else if(this.mdiController != null)
					{
                        this.mdiController.Dispose();
						this.mdiController = null;
					}
				}
            }
        }

        /// <summary>
        /// Gets an array of Form representing documents managed by the docking manager.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Form[] MdiChildren
        {
            get
            {
                // Without an MDI controller the array is empty, even if documents host forms.
                if (this.mdiController != null)
                {
                    List<Form> forms = new List<Form>();
                    
                    for (int i = 0; i < this.Documents.Count; i++)
                    {
                        if (this.Documents[i] is DocumentPane && ((DocumentPane)this.Documents[i]).MdiChildInternal != null)
                        {
                            forms.Add(((DocumentPane)this.Documents[i]).MdiChildInternal);
                        }
                    }
                    
                    Form[] result = new Form[forms.Count];
                    forms.CopyTo(result, 0);
                    return result;
                }
                return new Form[0];
            }
        }

        /// <summary>
        /// Represents currently active MDI child Form.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Form ActiveMdiChild
        {
            get
            {
                // This reads the hosting form's own MDI state rather than the document list.
                Form f = this.FindForm();
                return f != null ? f.ActiveMdiChild : null;
            }
        }

        /// <summary>
        /// Activates specified MDI child form.
        /// </summary>
        /// <param name="form">MDI child form to activate.</param>
        public void ActivateMdiChild(Form form)
        {
            if (form == null)
                return;
            
            // The first document whose MDI child is the given form is activated; a form that is
            // not among the documents is ignored.
            for (int i = 0; i < this.Documents.Count; i++)
            {
                if (this.Documents[i] is DocumentPane && ((DocumentPane)this.Documents[i]).MdiChildInternal == form)
                {
                    ((DocumentPane)this.Documents[i]).Activate();
                    return;
                }
            }
        }

        /// <summary>
        /// Raises the MdiChildActivate event.
        /// </summary>
        /// <param name="e">An System.EventArgs that contains the event data.</param>
        protected virtual void OnMdiChildActivate(EventArgs e)
        {

            EventHandler handler = (EventHandler)this.Events[EVENT_MDI_CHILD_ACTIVATE];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnMdiChildActivateInternal(object sender, EventArgs e)
        {
            // The sender must be a Form, or the cast throws.
            Form form = (Form)sender;
            // focus events will not fire correctly due to the fact that the docking pane is not child of the form
            form.Focus();
            OnMdiChildActivate(e);
        }

        private static readonly object EVENT_MDI_CHILD_ACTIVATE;
        
        /// <summary>
        /// Occurs when a Multiple Document Interface (MDI) child window is activated.
        /// </summary>
        public event EventHandler MdiChildActivate
        {
            add
            {
                this.Events.AddHandler(EVENT_MDI_CHILD_ACTIVATE, value);
            }
            remove
            {
                this.Events.RemoveHandler(EVENT_MDI_CHILD_ACTIVATE, value);
            }
        }
        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ContextMenuLocalizationSettings LocalizationSettings
        {
            get
            {
                return this.contextMenuSettings;
            }
        }
    }
}
