/*
 * A list line made of a transparent fill with a text primitive on it; the internal Selected setter
 * repaints both, and RadListViewEventHandler hands such an item to its handlers.
 */
using System.Drawing;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    public delegate void RadListViewEventHandler(object sender, RadListViewItem item);

    /// <summary>
    /// A line of the quick navigator's list: a text and the object it stands for (in Tag).
    /// </summary>
    public class RadListViewItem : RadItem
    {
        private FillPrimitive fill;
        private TextPrimitive textPrimitive;

        public RadListViewItem(string text, object tag)
        {
            this.Text = text;
            this.Tag = tag;
            // The text primitive is used here, so CreateChildElements must already have run before
            // this body, or this line throws.
            this.textPrimitive.Text = text;
        }

        protected override void CreateChildElements()
        {
            this.fill = new FillPrimitive();
            this.fill.BackColor = Color.Transparent;
            this.textPrimitive = new TextPrimitive();
            this.Children.Add(this.fill);
            this.Children.Add(this.textPrimitive);
        }

        internal bool Selected
        {
            set
            {
                // The setter has no getter, so the selected state is kept only in these colours.
                this.fill.BackColor = value ? SystemColors.Highlight : Color.Transparent;
                this.textPrimitive.ForeColor = value ? SystemColors.HighlightText : SystemColors.ControlText;
            }
        }
    }
}
