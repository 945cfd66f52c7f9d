namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// A drag manager that docks what it drops.
    /// </summary>
    public interface IDragDockManager
    {
    }
}
