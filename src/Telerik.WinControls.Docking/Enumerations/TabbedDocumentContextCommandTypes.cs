using System;

namespace Telerik.WinControls.Docking.Enumerations
{
    /// <summary>
    /// The commands the context menu of a tabbed document offers.
    /// </summary>
    [Flags]
    public enum TabbedDocumentContextCommandTypes
    {
        /// <summary>
        /// Each command is its own bit, so several can be combined in one value; None means no
        /// commands.
        /// </summary>
        None = 0x00,
        Close = 0x01,
        CloseAllButThis = 0x02,
        CloseAllDocuments = 0x04,
        NewHorizontalTabGroup = 0x08,
        NewVerticalTabGroup = 0x10,
        MoveToPreviousTabGroup = 0x20,
        MoveToNextTabGroup = 0x40,
        ToolWindowCommands = 0x80
    }
}
