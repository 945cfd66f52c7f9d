/*
 * Fills its DockSite parent and locks that docking: the constructor sets a 100x100 size and docks
 * to Fill, and the Dock setter never passes a new value on.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Telerik.WinControls.Docking
{
    internal class AutoHideContent : DockSite
    {
        private const int DEFAULT_SIZE = 100;
        
        public AutoHideContent() 
        {
            this.Size = new Size(DEFAULT_SIZE,DEFAULT_SIZE);
            base.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// The setter never assigns base.Dock, so the Fill set in the constructor stays. Before the
        /// handle exists, a new value is dropped without notice. After creation, any assignment
        /// throws.
        /// </summary>
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                if(this.Created)
                {
                    throw new Exception("Docking container cannot change DockStyle");
                }
            }
        }
    }
}
