using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking
{
	#region IDockManager interface

	public interface IDockManager
	{
        #region Proeprties

        event DockingChangedEventHandler DockingStateChanged;

        event DockingChangingEventHandler DockingStateChanging;
        
		/// <summary>
        /// A collection of all dockable windows under the dockmanager's
		/// control.
		/// </summary>
        System.Collections.Generic.List<IDockingSite> DockingSites
		{
			get;
		}
        
        IDockingSite PrimarySite
        {
            get;
        }

        DockableWindowCollection GetManagedDockables(DockState state);

        DockableWindowCollection GetManagedDockables();

        IDragManager DragManager
        {
            get;
            set;
        }

        bool EnableDockingGuides
        {
            get;
            set;
        }

        bool AllowFloating
        {
            get;
            set;
        }

        bool AllowHiding
        {
            get;
            set;
        }

        bool AllowDrag
        {
            get;
            set;
        }

        bool AllowDocking
        {
            get;
            set;
        }

        bool IsDesignMode
        {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// These overloads differ in what the position is relative to: the manager alone, a given
        /// site, or another dockable acting as host.
        /// </summary>
        void SetDock(IDockable window, DockPosition dockPosition);

        void SetDock(IDockable window, IDockingSite site, DockPosition dockPosition);

        void SetDock(IDockable window, IDockable host, DockPosition dockPosition);

        void Float(IDockable window);

        void Show(IDockable window);

        void Hide(IDockable window);

        void Hide(IDockable window, bool autoHide);

        void Remove(IDockable window);

        #endregion

        #region Floating Sites handlings

        /// <summary>
        /// Creates a new floating site and applies the parent IDockableWindowManager properties.
        /// </summary>
        /// <returns>A new Floating site.</returns>
        IDockingSite CreateFloatingSite();

        /// <summary>
        /// Creates a new floating site and applies the parent IDockableWindowManager properties.
        /// </summary>
        /// <returns>A new Floating site.</returns>
        IDockingSite CreateFloatingSite(IDockable dockable, Rectangle screenBounds);

        /// <summary>
        /// Creates a new floating site and applies the parent IDockableWindowManager properties.
        /// </summary>
        /// <returns>A new Floating site.</returns>
        IDockingSite CreateFloatingSite(IDockable dockable, Point position, Size size);

        bool DisposeFloatingSite(IDockingSite site);

        #endregion		
	}
	
	#endregion
		
	#region interface IDockTarget
		
	/// <summary>
	/// A drop target and layout presenter that also exposes the manager and site it belongs to,
	/// plus its own dock position.
	/// </summary>
	public interface IDockTarget : IDropTarget, ILayoutPresenter
	{
		#region Properties		
        IDockManager DockManager
        {
            get;
        }        
        
        IDockingSite DockingSite
        {
            get;
        }

        DockPosition DockPosition
        {
            get;
        }
		#endregion
		
		#region Methods
		
		DockPosition GetSuggestedDockPosition(DockPosition dockPosition);
		#endregion

	}
	
	#endregion

	#region IDockable interface

	/// <summary>
	/// Represents a panel that can be docked.
	/// </summary>
	public interface IDockable: ILayoutController
	{
        event EventHandler Activated;
        
		/// <summary>
		/// DockState is a Flags enum whose Default is 0x00, so (state &amp; DockState.Default) ==
		/// DockState.Default is always true; compare with == instead.
		/// </summary>
		DockState DockState
		{
			get;
            set;
		}
		
        DockType DockType
        {
            get;
        }
		
		/// <summary>
		/// Specifies the set of positions this window is allowed to dock to.
		/// </summary>
		DockPosition DockPosition
		{
			// Holds a DockPosition flag combination; for example, Left | Right is 0x05 and allows
			// only those two sides.
			get;
            set;
		}

        IDockManager DockManager
        {
            get;
        }

        IDockingSite DockingSite
        {
            get;
        }

        Guid ID
        {
            get;
            set;
        }

        string Text
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Docked and floating layouts each keep their own preferred size.
        /// </summary>
        Size PreferredDockSize
        {
            get;
            set;
        }

        Size PreferredFloatSize
        {
            get;
            set;
        }

        Image Image
        {
            get;
            set;
        }

        void Activate();	
		
	}
	
	#endregion	
}
