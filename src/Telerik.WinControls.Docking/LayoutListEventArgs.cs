using System;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// What changed in a LayoutList.
    /// </summary>
    public enum LayoutListChangeType
    {
        Add,
        Insert,
        Remove,
        RemoveAt,
        Clear,
        AddRange,
        ActiveElement
    }

    public delegate void LayoutListEventHandler(object sender, LayoutListEventArgs e);

    /// <summary>
    /// Data of a LayoutList change. Context holds [item] for Add and Remove, [index, item] for Insert,
    /// [index] for RemoveAt, [null] for Clear, [collection] for AddRange and [element] for ActiveElement.
    /// </summary>
    public class LayoutListEventArgs : EventArgs
    {
        private LayoutListChangeType changeType;
        private object[] context;

        /// <summary>
        /// Context is stored as given, not copied, so a handler that changes the array changes what
        /// later handlers see. Its shape depends on the change type, as listed above.
        /// </summary>
        public LayoutListEventArgs(LayoutListChangeType changeType, object[] context)
        {
            this.changeType = changeType;
            this.context = context;
        }

        public LayoutListChangeType LayoutListChangeType
        {
            get { return this.changeType; }
        }

        public object[] Context
        {
            get { return this.context; }
        }
    }
}
