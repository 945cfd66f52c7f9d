using System;
using System.ComponentModel;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Data of the DockingStateChanged event: the state the dockable goes to.
    /// </summary>
    public class DockingChangedEventArgs : EventArgs
    {
        private DockState newState;

        public DockingChangedEventArgs(DockState newState, DockState oldState, IDockable dockable)
        {
            // Only the target state is kept, and DockState returns it.
            this.newState = newState;
        }

        public DockState DockState
        {
            get { return this.newState; }
        }
    }

    /// <summary>
    /// Data of the cancellable DockingStateChanging event.
    /// </summary>
    public class DockingChangingEventArgs : CancelEventArgs
    {
        private DockState newState;

        public DockingChangingEventArgs(DockState newState, DockState oldState, IDockable dockable)
        {
            // Only the target state is kept. Setting Cancel is what lets handlers veto the change.
            this.newState = newState;
        }

        public DockState DockState
        {
            get { return this.newState; }
        }
    }
}
