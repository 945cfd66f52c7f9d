using System;
using System.Drawing;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Drags an IDraggable with the mouse.
    /// </summary>
    public interface IDragManager : IDisposable
    {
        /// <summary>
        /// FloatContainer checks this on a non-client button-up to end a drag it began.
        /// </summary>
        bool Dragging
        {
            get;
        }

        void BeginDrag(Point mousePosition, IDraggable draggedInstance, ILayoutPresenter presenter, bool immediateDrag);
    }
}
