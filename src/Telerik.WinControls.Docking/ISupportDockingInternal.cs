using System;
using System.ComponentModel;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// What a docking site sets on, and raises through, the parts it manages.
    /// </summary>
    public interface ISupportDockingInternal
    {
        /// <summary>
        /// LayoutList casts each of its elements to this interface when passing the manager and
        /// site down, so every IDockable it holds must implement it.
        /// </summary>
        void SetDockManager(IDockManager manager);

        void SetDockingSite(IDockingSite site);

        void SetState(DockState state);

        void RaiseActivated(object sender, EventArgs e);

        void RaiseDeactivated(object sender, EventArgs e);

        bool RaiseClosing(object sender, CancelEventArgs e);

        void RaiseClosed(object sender, EventArgs e);
    }
}
