using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using Telerik.WinControls.Themes.Design;
using Telerik.WinControls.Docking;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking.Assistance
{
    public class RadDockableSelectorDesignTimeData : RadControlDesignTimeData
    {
		public override ControlStyleBuilderInfoList GetThemeDesignedControls(Control previewSurface)
		{
			RadDockableSelector t1 = new RadDockableSelector();
			t1.Size = new Size(200, 200);
			t1.List.Items.Add(new RadListViewItem("Tool window 1", null));
			t1.List.Items.Add(new RadListViewItem("Tool window 2", null));
			t1.List.Items.Add(new RadListViewItem("Tool window 3", null));
			t1.List.Items.Add(new RadListViewItem("Tool window 4", null));
			t1.Description.Title = "Tool window 1";
			t1.Description.Description = "Tool window 1 description";

			RadDockableSelector t2 = new RadDockableSelector();
			t2.Size = new Size(200, 200);			
			t2.List.Items.Add(new RadListViewItem("Tool window 1", null));
			t2.Description.Title = "Tool window 1";
			t2.Description.Description = "Tool window 1 description";

			ControlStyleBuilderInfo cs1 = new ControlStyleBuilderInfo(t1, t2.RootElement);
			ControlStyleBuilderInfoList list = new ControlStyleBuilderInfoList();
			list.Add(cs1);
			return list;
		}

    }
}
