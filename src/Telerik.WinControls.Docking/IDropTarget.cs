using System.Drawing;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// A place a dragged instance can be dropped on (the docking one, not System.Windows.Forms.IDropTarget).
    /// </summary>
    public interface IDropTarget
    {
        Rectangle DropTargetFrame
        {
            get;
        }

        /// <summary>
        /// Takes an object because a dragged FloatContainer can yield an IDockable, a LayoutList or
        /// a layout tree node.
        /// </summary>
        bool IsDropAllowed(object draggedInstance);
    }
}
