/*
 * Windows Forms control that hosts one DockPresenterElement under its root and forwards the
 * docking, layout-presenter and activation members to it. The element is created in
 * CreateChildItems, so the delegating members rely on that having run. The manager and docking
 * site are read from the element's LayoutList. Several interface members are no-ops or return
 * fixed answers: the control accepts any non-null drop and keeps its dock position at Default.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Telerik.WinControls.Docking
{
    [ToolboxItem(false)]
    [Telerik.WinControls.Themes.Design.RadThemeDesignerData(typeof(DockPresenterDesignTimeData))]
    public class DockPresenterControl : RadControl, IDockTarget, IDropTarget, ISupportDockingInternal, ILayoutPresenter
    {
        private DockPresenterElement presenterElement;

        /// <summary>
        /// Registers the embedded theme resource once, when the type is first used.
        /// </summary>
        static DockPresenterControl()
        {
            ThemeResolutionService.RegisterThemeFromStorage(ThemeStorageType.Resource, "Telerik.WinControls.Docking.Resources.DockPresenterBlue.xml");
        }

        public DockPresenterControl()
            : base()
        {
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DockPresenterElement DockPresenterElement
        {
            get
            {
                return presenterElement;
            }
        }

        /// <summary>
        /// Opts this control out of the new layout system.
        /// </summary>
        protected override bool GetUseNewLayout()
        {
            return false;
        }

        protected override Size DefaultSize
        {
            get
            {
                return new Size(150, 300);
            }
        }

        #region IDockTarget Members

        [Browsable(false)]
        public Rectangle DropTargetFrame
        {
            get
            {
                // Empty frame: the control reports no drop outline of its own.
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Any non-null dragged instance is accepted, with no check on its type.
        /// </summary>
        public bool IsDropAllowed(object draggedInstance)
        {
            if (draggedInstance == null) 
            {
                return false;
            }	
            return true;
        }
        #endregion 

        #region ISupportDocking Members

        public void SetDockManager(IDockManager manager)
        {
            this.DockPresenterElement.SetDockManager(manager);
        }

        public void SetDockingSite(IDockingSite site)
        {
            this.DockPresenterElement.SetDockingSite(site);
        }

        public void SetState(DockState state)
        {
            // do nothing
        }

        #endregion

        #region ISupportInitialize Members
        public override void EndInit()
        {
            base.EndInit();
        }
        #endregion

        #region ILayoutHost Members

        public Rectangle PresenterClientBounds
        {
            get
            {
                return this.DockPresenterElement.PresenterClientBounds;
            }
        }

        public Rectangle PresenterClientRectangle
        {
            get
            {
                return this.DockPresenterElement.PresenterClientRectangle;
            }
        }

        public LayoutList LayoutList
        {
            get
            {
                return this.DockPresenterElement.LayoutList;
            }
        }       

        public object LayoutPresenterSite
        {
            get
            {
                return this.DockPresenterElement.LayoutPresenterSite;
            }
        }

        #endregion

        #region ILayoutPresenter Members

        public bool Initialize(LayoutList list)
        {
            return this.DockPresenterElement.Initialize(list);
        }

        public bool Clear()
        {
            return this.DockPresenterElement.Clear();
        }

        #endregion

        #region ISupportDockingInternal Members

        public bool IsActive
        {
            get
            {
                return this.DockPresenterElement.IsActive;
            }
        }

        public void Activate()
        {
            this.DockPresenterElement.Activate();
        }					

		public void Deactivate()
		{
            this.DockPresenterElement.Deactivate();
        }				
            
		/// <summary>
		/// Manager and site come from the layout list held by the presenter element, not from
		/// fields of this control.
		/// </summary>
		public IDockManager DockManager
		{
			get
			{
                return this.LayoutList.DockManager;
            }
		}	

		public IDockingSite DockingSite
		{
			get
			{
                return this.LayoutList.DockingSite;
            }
		}	

		[Browsable(false)]
		public DockPosition DockPosition
		{
			get
			{
                // Always Default, wherever the control sits.
                return Docking.DockPosition.Default;
            }
		}		

		/// <summary>
		/// Returns the requested position unchanged.
		/// </summary>
		public DockPosition GetSuggestedDockPosition(DockPosition dockPosition)
		{
			return dockPosition; 
		}		

		public void SetGuid(string guid)
		{
			// do nothing
		}		

		/// <summary>
		/// Forwards only to senders that implement ISupportDockingInternal, calling the sender's
		/// own RaiseActivated with itself as the sender; other senders are ignored.
		/// </summary>
		public void RaiseActivated(object sender, EventArgs e)
		{
			ISupportDockingInternal element = sender as ISupportDockingInternal;
			if (element != null)
			{
				element.RaiseActivated(element, e);
			}
		}		

		public void RaiseDeactivated(object sender, EventArgs e)
		{
			// do nothing
		}		

		public bool RaiseClosing(object sender, CancelEventArgs e)
		{
			// Returns false for every request.
			return false;
		}		

		public void RaiseClosed(object sender, EventArgs e)
		{
			// do nothing
		}	 
        #endregion

        #region Visual Studio Generated Code

        protected override void InitializeRootElement(RootRadElement rootElement)
        {
            base.InitializeRootElement(rootElement);
            // The root fills all the space the control offers.
            this.RootElement.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            
        }

        /// <summary>
        /// Creates the presenter element and places it under the root. It then passes the element
        /// to the base as parent, so any further child items are created inside the presenter
        /// rather than on the root.
        /// </summary>
        protected override void CreateChildItems(RadElement parent)
        {
            this.presenterElement = new DockPresenterElement();
            this.presenterElement.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.RootElement.Children.Add(this.presenterElement);
            base.CreateChildItems(this.presenterElement);
        }        

        #endregion
    }
}
