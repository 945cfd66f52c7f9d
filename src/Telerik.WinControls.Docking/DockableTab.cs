using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// A tab of a presenter's tab strip, standing for one IDockable of its LayoutList.
    /// </summary>
    public class DockableTab : TabItem
    {
        private IDockable element;

        /// <summary>
        /// element must not be null, because its Text is read before the body runs.
        /// </summary>
        public DockableTab(IDockable element)
            : this(element, element.Text, false)
        {
        }

        /// <param name="isDocument">true for the tabs of the document area.</param>
        public DockableTab(IDockable element, string text, bool isDocument)
        {
            this.element = element;
            this.Text = text;
            // This constructor tolerates a null element and leaves the image empty.
            this.Image = element != null ? element.Image : null;
        }

        public IDockable Element
        {
            get { return this.element; }
        }
    }
}
