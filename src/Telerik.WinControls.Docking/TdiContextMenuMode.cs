namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Specifies which commands the context menu of a tabbed document offers.
    /// </summary>
    public enum TdiContextMenuMode
    {
        /// <summary>
        /// The document commands together with the tool window commands.
        /// </summary>
        DockableContext = 0,

        /// <summary>
        /// The menu of a document tab: the same commands as DockableContext.
        /// </summary>
        TabContext = DockableContext,

        /// <summary>
        /// The tab group commands offered when a document is dropped.
        /// </summary>
        DropContext
    }
}
