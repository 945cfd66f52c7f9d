/*
 * Declares what a docking site offers: its manager, type, host control and form, the dockables it
 * manages and the active one. It also has calls that dock, make a document of, float, show, hide
 * or remove a window, and SaveState and LoadState for its layout. FloatContainer exposes its
 * DockSite through it, and XmlDockNode checks its DockingSiteType for FloatingContainerSite.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// A container that lays out IDockables in a tree of LayoutLists (the DockSite of a DockingManager or of a FloatContainer).
    /// </summary>
    public interface IDockingSite
    {
        IDockManager DockingManager
        {
            get;
            set;
        }

        DockingSiteType DockingSiteType
        {
            get;
        }

        Control Host
        {
            get;
        }

        Form HostForm
        {
            get;
        }

        DockableWindowCollection ManagedDockables
        {
            get;
        }

        IDockable Active
        {
            get;
        }

        bool IsOverDockingArea(Point mousePosition);

        void SetDock(IDockable window, DockPosition dockPosition);

        void SetDock(IDockable window, IDockable host, DockPosition dockPosition);

        void SetDocument(IDockable window);

        void Float(IDockable window);

        void Show(IDockable window);

        void Hide(IDockable window);

        void Hide(IDockable window, bool autoHide);

        void Remove(IDockable dockable);

        void LoadState(object state);

        object SaveState();
    }
}
