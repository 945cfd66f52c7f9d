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
            if (this.BackColor.A > 0)
            {
                using (SolidBrush brush = new SolidBrush(this.BackColor))
                {
                    g.FillRectangle(brush, rect);
                }
            }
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
            if (this.ForeColor.A > 0 && rect.Width > 0 && rect.Height > 0)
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
            set
            {
                this.text = value ?? string.Empty;
                this.InvalidateLayout();
            }
        }

        internal override Size MeasureContent()
        {
            int width = this.text.Length == 0 ? 0 : TextRenderer.MeasureText(this.text, this.Font).Width + 4;
            return new Size(width, this.Font.Height + 6);
        }

        internal override void PaintElement(Graphics g, Rectangle rect)
        {
            TextFormatFlags align = TextFormatFlags.VerticalCenter;
            switch (this.Alignment)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    align |= TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    align |= TextFormatFlags.Right;
                    break;
            }
            rect.Inflate(-2, 0);
            DrawText(g, this.text, this.Font, rect, this.ForeColor, align);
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
            set
            {
                this.lineWidth = value;
                this.InvalidateLayout();
            }
        }

        internal override Size MeasureContent()
        {
            return new Size(0, this.lineWidth);
        }

        internal override void PaintElement(Graphics g, Rectangle rect)
        {
            if (this.BackColor.A > 0)
            {
                using (SolidBrush brush = new SolidBrush(this.BackColor))
                {
                    g.FillRectangle(brush, rect.X, rect.Bottom - this.lineWidth, rect.Width, this.lineWidth);
                }
            }
        }
    }

    public class RectanglePrimitive : RadElement
    {
        private RadFitToSizeMode fitToSizeMode;

        public RadFitToSizeMode FitToSizeMode
        {
            get { return this.fitToSizeMode; }
            set
            {
                this.fitToSizeMode = value;
                this.InvalidateLayout();
            }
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
            if (this.BackColor.A > 0)
            {
                using (SolidBrush brush = new SolidBrush(this.BackColor))
                {
                    g.FillRectangle(brush, rect);
                }
            }
        }
    }

    public class ImageTypeConverter : ImageConverter
    {
    }
}
