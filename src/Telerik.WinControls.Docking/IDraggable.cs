using System.Drawing;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Something a drag manager can drag.
    /// </summary>
    public interface IDraggable
    {
        /// <summary>
        /// This is in screen coordinates. FloatContainer gives its Bounds, and LayoutList maps its
        /// presenter bounds to the screen.
        /// </summary>
        Rectangle DragableFrame
        {
            get;
        }

        void OnDragBegan();

        void OnDragEnded();
    }
}
