using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// An item of the DockContextMenu, carrying the DockState it sets.
    /// </summary>
    public class DockMenuItem : RadMenuItem
    {
        private DockState dockState;

        /// <summary>
        /// The state is fixed at construction and only exposed read-only; the text goes to the base
        /// menu item.
        /// </summary>
        public DockMenuItem(DockState dockState, string text)
        {
            this.dockState = dockState;
            this.Text = text;
        }

        /// <summary>
        /// Gets the state the item sets on the window of the menu.
        /// </summary>
        public DockState DockState
        {
            get { return this.dockState; }
        }
    }
}
