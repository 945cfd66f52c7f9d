using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking.Assistance
{
    /// <summary>
    /// The Ctrl+Tab window selector.
    /// </summary>
    public interface IDockableSelector
    {
        bool IsVisible
        {
            get;
        }

        Rectangle FormBounds
        {
            get;
        }

        void SetDockingManager(IDockManager manager);

        void ShowSelector(Form owner);

        void HideSelector(bool selectWindow);

        void OnSelectWindow();

        void OnSelectNextWindow();
    }
}
