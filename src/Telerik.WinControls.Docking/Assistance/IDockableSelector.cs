namespace Telerik.WinControls.Docking.Assistance
{
    /// <summary>
    /// The Ctrl+Tab window selector.
    /// </summary>
    public interface IDockableSelector
    {
    }
}
