namespace Telerik.WinControls.Docking.Assistance
{
    /// <summary>
    /// Pairs a preview dock position with its dock target; both are fixed at construction, and the
    /// target is not checked for null.
    /// </summary>
    internal class DockingGuidesInfo
    {
        private DockPosition dockPosition;
        private IDockTarget dockTarget;

        public DockingGuidesInfo(DockPosition dockPosition, IDockTarget dockTarget)
        {
            this.dockPosition = dockPosition;
            this.dockTarget = dockTarget;
        }

        /// <summary>
        /// Preview dock position of the current docking guides form 
        /// </summary>
        internal DockPosition DockPosition
        {
            get { return dockPosition; }
        }

        /// <summary>
        /// IDockTarget of the docking guides form
        /// </summary>
        internal IDockTarget DockTarget
        {
            get { return dockTarget; }
        }
    }
}
