using System.Drawing;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Shows the IDockables of one LayoutList (caption, tabs and the client area of the active one).
    /// </summary>
    public interface ILayoutPresenter
    {
        LayoutList LayoutList
        {
            get;
        }

        bool IsActive
        {
            get;
        }

        /// <summary>
        /// LayoutList.DragableFrame maps this to the screen through LayoutPresenterSite. It is
        /// therefore in that control's client coordinates, and that site must be a Control.
        /// </summary>
        Rectangle PresenterClientBounds
        {
            get;
        }

        Rectangle PresenterClientRectangle
        {
            get;
        }

        object LayoutPresenterSite
        {
            get;
        }

        bool Clear();

        void Activate();

        void Deactivate();
    }
}
