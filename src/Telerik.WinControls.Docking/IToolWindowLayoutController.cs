namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The chrome a tool window asks its presenter for.
    /// </summary>
    public interface IToolWindowLayoutController
    {
        int MinSize
        {
            get;
        }

        bool CaptionVisible
        {
            get;
        }

        bool TabStripVisible
        {
            get;
        }

        bool CloseButtonVisible
        {
            get;
        }

        bool HideButtonVisible
        {
            get;
        }

        bool DropDownButtonVisible
        {
            get;
        }
    }
}
