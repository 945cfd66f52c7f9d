/*
 * Pairs one content control with the LayoutList used to initialise the presenter and with the
 * group that owns it. Selected reads the group's SelectedContent, so it needs AutoHideTabGroup to
 * be set first.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls;

namespace Telerik.WinControls.Docking
{
    public class AutoHideTab {
        private LayoutList list;
        private Control content;
        private AutoHideTabGroup tabGroup;
        
        public AutoHideTab(Control content) {
            this.content = content;
        }
        
        public AutoHideTabGroup AutoHideTabGroup {
            get { return this.tabGroup; }
            internal set { this.tabGroup = value; }
        }

        public LayoutList LayoutList {
            get { return this.list;  }
            set { this.list = value; }
        }

        public Control Content { 
            get { return this.content;  }
        }

        /// <summary>
        /// This is true only when the group's focused content is this tab's content, compared by
        /// reference.
        /// </summary>
        public bool Selected { 
            get { return this.AutoHideTabGroup.SelectedContent == this.content;  }
        }

    }
}
