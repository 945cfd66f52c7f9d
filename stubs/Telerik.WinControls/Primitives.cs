// Stand-in for the Telerik element framework's primitives (fill, border, text, line, rectangle) and ImageTypeConverter:
// each paints itself plainly; only the members the docking files call.
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Paint;

namespace Telerik.WinControls.Primitives
{
    public class FillPrimitive : RadElement
    {
        protected override void InitializeFields()
        {
            base.InitializeFields();
            this.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.BackColor = SystemColors.Control;
        }

        internal override void PaintElement(Graphics g, Rectangle rect)
        {
            this.FillBackColor(g, rect);
        }
    }

    public class BorderPrimitive : RadElement
    {
        protected override void InitializeFields()
        {
            base.InitializeFields();
            this.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            this.ForeColor = SystemColors.ControlDark;
        }

        public float HorizontalWidth
        {
            get { return 1f; }
        }

        public float VerticalWidth
        {
            get { return 1f; }
        }

        internal override void PaintElement(Graphics g, Rectangle rect)
        {
            if (this.ForeColor.A > 0)
            {
                using (Pen pen = new Pen(this.ForeColor))
                {
                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                }
            }
        }
    }

    public class TextPrimitive : RadElement
    {
        private string text = string.Empty;

        public string Text
        {
            get { return this.text; }
            set { this.SetLayoutField(ref this.text, value ?? string.Empty); }
        }

        internal override Size MeasureContent()
        {
            int width = this.text.Length == 0 ? 0 : TextRenderer.MeasureText(this.text, this.Font).Width + 4;
            return new Size(width, this.Font.Height + 6);
        }

        // The callers' texts are all left-aligned.
        internal override void PaintElement(Graphics g, Rectangle rect)
        {
            rect.Inflate(-2, 0);
            DrawText(g, this.text, this.Font, rect, this.ForeColor, TextFormatFlags.VerticalCenter);
        }
    }

    public class LinePrimitive : RadElement
    {
        private int lineWidth = 1;

        protected override void InitializeFields()
        {
            base.InitializeFields();
            this.BackColor = SystemColors.ControlDark;
        }

        public int LineWidth
        {
            get { return this.lineWidth; }
            set { this.SetLayoutField(ref this.lineWidth, value); }
        }

        internal override Size MeasureContent()
        {
            return new Size(0, this.lineWidth);
        }

        internal override void PaintElement(Graphics g, Rectangle rect)
        {
            this.FillBackColor(g, new Rectangle(rect.X, rect.Bottom - this.lineWidth, rect.Width, this.lineWidth));
        }
    }

    public class RectanglePrimitive : RadElement
    {
        private RadFitToSizeMode fitToSizeMode;

        public RadFitToSizeMode FitToSizeMode
        {
            get { return this.fitToSizeMode; }
            set { this.SetLayoutField(ref this.fitToSizeMode, value); }
        }

        // Fitting to the parent's padding takes the room the parent has left, whatever the AutoSizeMode.
        internal override bool FillsParent
        {
            get { return base.FillsParent || this.WantsAllRoom; }
        }

        internal override bool WantsAllRoom
        {
            get { return this.fitToSizeMode == RadFitToSizeMode.FitToParentPadding; }
        }

        internal override void PaintElement(Graphics g, Rectangle rect)
        {
            this.FillBackColor(g, rect);
        }
    }

    public class ImageTypeConverter : ImageConverter
    {
    }
}
