/*
 * Builds the preview that the theme designer shows for a dock presenter. GetThemeDesignedControls
 * creates a presenter with a caption and three tabs for display, and a second presenter with one
 * tab whose RootElement supplies the element structure. It returns both, paired, as the only entry
 * of the list.
 */
using Telerik.WinControls.Themes.Design;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    public class DockPresenterDesignTimeData : RadControlDesignTimeData
    {
        public DockPresenterDesignTimeData()
            : base()
        {
        }

        public DockPresenterDesignTimeData(string name)
            : base(name)
        {
        }

        public override ControlStyleBuilderInfoList GetThemeDesignedControls(Control previewSurface)
        {
            DockPresenterControl presenter = new DockPresenterControl();
            // Places the control at the origin with its own default size, so the preview is laid
            // out at that size.
            presenter.Bounds = new System.Drawing.Rectangle(System.Drawing.Point.Empty, presenter.Size);
            presenter.DockPresenterElement.CaptionElement.Text = "Presenter Preview";

            presenter.DockPresenterElement.TabStripElement.Items.Add(new DockableTab(null, "DockTab1", false));
            presenter.DockPresenterElement.TabStripElement.Items.Add(new DockableTab(null, "DockTab2", false));
            presenter.DockPresenterElement.TabStripElement.Items.Add(new DockableTab(null, "DockTab3", false));

            // This second instance is separate from the displayed one and has only one tab; only
            // its element tree is used.
            DockPresenterControl presenterStructure = new DockPresenterControl();
            presenterStructure.Bounds = new System.Drawing.Rectangle(System.Drawing.Point.Empty, presenterStructure.Size);
            presenterStructure.DockPresenterElement.CaptionElement.Text = "Presenter Preview";
            presenterStructure.DockPresenterElement.TabStripElement.Items.Add(new DockableTab(null, "DockTab1", false));
            ControlStyleBuilderInfo info = new ControlStyleBuilderInfo(presenter, presenterStructure.RootElement);

            ControlStyleBuilderInfoList list = new ControlStyleBuilderInfoList();
            list.Add(info);

            return list;
        }
    }
}
