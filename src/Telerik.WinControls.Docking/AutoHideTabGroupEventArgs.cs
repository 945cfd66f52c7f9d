/*
 * Carries an AutoHideTabGroup for events about a whole group, exposing it read-only through Item
 * as given to the constructor.
 */
using System;

namespace Telerik.WinControls.Docking
{
    public class AutoHideTabGroupEventArgs : EventArgs
    {
        private AutoHideTabGroup tabGroup;
        #region Constructor

        public AutoHideTabGroupEventArgs(AutoHideTabGroup tabGroup)
            : base()
        {
            this.tabGroup = tabGroup;
        }
        #endregion

        #region Public Properties

        public AutoHideTabGroup Item {
            get { return this.tabGroup; }
        }
        #endregion
    }
}
