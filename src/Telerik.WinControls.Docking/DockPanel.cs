/*
 * DockPanel is a DockWindow that starts with the system's dark control color as its background and
 * adds nothing else.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Telerik.WinControls.Docking
{	
    [ToolboxItem(false), Designer("Telerik.WinControls.Docking.Design.LayoutElementDesigner, Telerik.WinControls.UI.Design, Version=2010.2.10.0914, Culture=neutral, PublicKeyToken=5bb2a467cbec794e"), Designer("System.Windows.Forms.Design.UserControlDocumentDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(IRootDesigner))]
	public class DockPanel : DockWindow
	{
		public DockPanel() : base () 
		{ 
            // Set in the constructor, so it is only the starting color and a later BackColor
            // assignment replaces it.
            this.BackColor = SystemColors.ControlDark;
		}
    }
}
