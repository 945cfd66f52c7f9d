namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The tabbed document area of a docking site.
    /// </summary>
    public interface ITabbedDocument
    {
    }
}
