using System.Drawing;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// A tab of a presenter's tab strip, standing for one IDockable of its LayoutList.
    /// </summary>
    public class DockableTab : TabItem
    {
        private IDockable element;
        private Image image;

        public DockableTab(IDockable element)
            : this(element, element.Text, false)
        {
        }

        /// <param name="isDocument">true for the tabs of the document area.</param>
        public DockableTab(IDockable element, string text, bool isDocument)
        {
            this.element = element;
            this.Text = text;
        }

        public IDockable Element
        {
            get { return this.element; }
        }

        public Image Image
        {
            get { return this.image; }
            set { this.image = value; }
        }
    }
}
