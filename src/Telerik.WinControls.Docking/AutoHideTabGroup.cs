/*
 * Groups tabs under an arbitrary Tag and an optional strip, and answers which content has focus
 * and whether a content is present.
 */
using System.Windows.Forms;

namespace Telerik.WinControls.Docking
{
    public class AutoHideTabGroup {
        private object tag;
        private AutoHideTabCollection tabs;
        internal AutoHideTabStrip TabStrip;

        public AutoHideTabGroup() {
            this.tabs = new AutoHideTabCollection(this); 
        }

        public object Tag {
            get { return this.tag;  }
            set { this.tag = value; }
        }

        /// <summary>
        /// This returns the first tab content that itself holds focus, using Control.Focused, which
        /// ignores focused children. It returns null when none does.
        /// </summary>
        public Control SelectedContent {
            get {
                for (int i = 0; i < this.tabs.Count; i++)
                {
                    if (this.tabs[i].Content.Focused)
                    {
                        return this.tabs[i].Content;
                    }
                }

                return null;
            }
        }

        public AutoHideTabCollection Tabs {
            get { return this.tabs; }
        }

        /// <summary>
        /// The search compares contents by reference. It returns false for an empty group.
        /// </summary>
        public bool Containts(Control content) {
            for(int i=0; i<this.tabs.Count; i++)
            {
                if (this.tabs[i].Content == content) {
                    return true;
                }
            }
            return false;
        }
    }
}
