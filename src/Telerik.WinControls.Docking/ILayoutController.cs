namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Something laid out by a docking site: it can be shown or hidden and has the presenter that shows it.
    /// </summary>
    public interface ILayoutController
    {
        bool Visible
        {
            get;
            set;
        }

        /// <summary>
        /// This may be null. FloatContainer returns null, and LayoutList returns its
        /// LayoutPresenter, which may not be set.
        /// </summary>
        ILayoutPresenter DefaultPresenter
        {
            get;
        }
    }
}
