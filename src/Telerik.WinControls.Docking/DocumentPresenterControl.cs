/*
 * A Windows Forms control that wraps one DocumentPresenterElement and forwards the docking
 * interfaces to it. Layout bounds, the LayoutList, activation and the manager and site setters all
 * go straight to the element, while DockManager and DockingSite are read back through the
 * element's LayoutList. As a drop target it has an empty frame, accepts any non-null dragged
 * instance and echoes the dock position it is asked about. The element exists only once
 * CreateChildItems has run, so every forwarding member needs that step first, or it throws
 * NullReferenceException.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The document counterpart of DockPresenterControl: hosts a DocumentPresenterElement that shows
    /// the tabbed documents of one LayoutList.
    /// </summary>
    [ToolboxItem(false)]
    public class DocumentPresenterControl : RadControl, IDockTarget, IDropTarget, ISupportDockingInternal, ILayoutPresenter
    {
        private DocumentPresenterElement documentElement;

        /// <summary>
        /// Runs once per type, before the first instance is built, so the theme is registered
        /// before any control of this type creates its elements.
        /// </summary>
        static DocumentPresenterControl()
        {
            ThemeResolutionService.RegisterThemeFromStorage(ThemeStorageType.Resource, "Telerik.WinControls.Docking.Resources.DockPresenterBlue.xml");
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DocumentPresenterElement DocumentPresenterElement
        {
            get
            {
                return this.documentElement;
            }
        }

        protected override bool GetUseNewLayout()
        {
            return false;
        }

        protected override Size DefaultSize
        {
            get
            {
                // 150 by 300, the same as FloatContainer.StartupSize.
                return new Size(150, 300);
            }
        }

        #region IDockTarget Members

        [Browsable(false)]
        public Rectangle DropTargetFrame
        {
            get
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Any non-null instance is accepted; its type is not checked.
        /// </summary>
        public bool IsDropAllowed(object draggedInstance)
        {
            return draggedInstance != null;
        }

        public IDockManager DockManager
        {
            get
            {
                // Goes through DocumentPresenterElement and then its LayoutList, so both must be
                // set before this is read.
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
                return Docking.DockPosition.Default;
            }
        }

        public DockPosition GetSuggestedDockPosition(DockPosition dockPosition)
        {
            // Returns the requested position unchanged, e.g. Left stays Left.
            return dockPosition;
        }

        #endregion

        #region ILayoutPresenter Members

        public Rectangle PresenterClientBounds
        {
            get
            {
                return this.DocumentPresenterElement.PresenterClientBounds;
            }
        }

        public Rectangle PresenterClientRectangle
        {
            get
            {
                return this.DocumentPresenterElement.PresenterClientRectangle;
            }
        }

        public LayoutList LayoutList
        {
            get
            {
                return this.DocumentPresenterElement.LayoutList;
            }
        }

        public object LayoutPresenterSite
        {
            get
            {
                return this.DocumentPresenterElement.LayoutPresenterSite;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.DocumentPresenterElement.IsActive;
            }
        }

        public bool Clear()
        {
            // Calls Clear through the element's ILayoutPresenter interface and returns its result
            // as is.
            return ((ILayoutPresenter)this.DocumentPresenterElement).Clear();
        }

        public void Activate()
        {
            this.DocumentPresenterElement.Activate();
        }

        public void Deactivate()
        {
            this.DocumentPresenterElement.Deactivate();
        }

        #endregion

        #region ISupportDockingInternal Members

        public void SetDockManager(IDockManager manager)
        {
            // The site sets the manager and site on the control; both pass straight to the
            // element.
            this.DocumentPresenterElement.SetDockManager(manager);
        }

        public void SetDockingSite(IDockingSite site)
        {
            this.DocumentPresenterElement.SetDockingSite(site);
        }

        public void SetState(DockState state)
        {
        }

        public void RaiseActivated(object sender, EventArgs e)
        {
            // Activation goes on only to a sender that supports ISupportDockingInternal, and that
            // sender is also passed as the event source; any other sender is ignored.
            ISupportDockingInternal element = sender as ISupportDockingInternal;
            if (element != null)
            {
                element.RaiseActivated(element, e);
            }
        }

        public void RaiseDeactivated(object sender, EventArgs e)
        {
        }

        public bool RaiseClosing(object sender, CancelEventArgs e)
        {
            // Raises nothing and returns false, leaving the CancelEventArgs as given.
            return false;
        }

        public void RaiseClosed(object sender, EventArgs e)
        {
        }

        #endregion

        protected override void InitializeRootElement(RootRadElement rootElement)
        {
            base.InitializeRootElement(rootElement);
            // With FitToAvailableSize the root takes the control's size, and the element set the
            // same way in CreateChildItems fills the root.
            this.RootElement.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
        }

        protected override void CreateChildItems(RadElement parent)
        {
            // The element is created and added to the root before the base call, and the base
            // receives it as the parent, so the child items it creates go inside the document
            // element and not directly under the root.
            this.documentElement = new DocumentPresenterElement();
            this.documentElement.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.RootElement.Children.Add(this.documentElement);
            base.CreateChildItems(this.documentElement);
        }
    }
}
