/*
 * Supplies the theme designer with a RadDockableSelector sample. GetThemeDesignedControls builds a
 * filled selector as the visible preview and a second, smaller selector whose element tree serves
 * as the structure to be styled.
 */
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
			// The preview is a fixed 200 by 200 instance with four list items and a title and
			// description, so several rows show up in the designer.
			RadDockableSelector preview = new RadDockableSelector();
			preview.Size = new Size(200, 200);
			preview.List.Items.Add(new RadListViewItem("Tool window 1", null));
			preview.List.Items.Add(new RadListViewItem("Tool window 2", null));
			preview.List.Items.Add(new RadListViewItem("Tool window 3", null));
			preview.List.Items.Add(new RadListViewItem("Tool window 4", null));
			preview.Description.Title = "Tool window 1";
			preview.Description.Description = "Tool window 1 description";

			// This second instance has a single item; only its RootElement is passed on below, so
			// it supplies the element structure rather than the visible preview.
			RadDockableSelector structure = new RadDockableSelector();
			structure.Size = new Size(200, 200);			
			structure.List.Items.Add(new RadListViewItem("Tool window 1", null));
			structure.Description.Title = "Tool window 1";
			structure.Description.Description = "Tool window 1 description";

			// Pairs the preview control with the structure's root element; the returned list holds
			// just this one entry.
			ControlStyleBuilderInfo designed = new ControlStyleBuilderInfo(preview, structure.RootElement);
			ControlStyleBuilderInfoList list = new ControlStyleBuilderInfoList();
			list.Add(designed);
			return list;
		}

    }
}
