namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The tabbed document area of a docking site.
    /// </summary>
    public interface ITabbedDocument
    {
        DockableWindowCollection Documents
        {
            get;
        }

        IDockable ActiveDocument
        {
            get;
            set;
        }

        void SetDocument(IDockable window);

        void CloseDocument(IDockable window);

        void CloseAllDocuments();

        void CloseAllDocuments(bool removeDocumentContainer);

        void CloseAllDocuments(IDockable excludeWindow);

        bool NewHorizontalTabGroup(IDockable window);

        bool NewVerticalTabGroup(IDockable window);

        void MoveToPreviousTabGroup(IDockable window);

        void MoveToNextTabGroup(IDockable window);

        void RemoveDocument(IDockable window);
    }
}
