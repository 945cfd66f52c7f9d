// Stand-in for the Telerik element framework's helpers (TelerikHelper, TelerikPaintHelper, RadShimControl), done through
// WinForms and GDI+ since Mono on Linux has no user32: only the members the docking files call.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.Helpers;

namespace Telerik.WinControls
{
    public static class TelerikHelper
    {
        public static Control ControlAtPoint(Point screen)
        {
            return Control.FromHandle(UnsafeNativeMethods.WindowFromPoint(screen.X, screen.Y));
        }

        public static Stream GetStreamFromResource(Assembly assembly, string resourceName)
        {
            return assembly.GetManifestResourceStream(resourceName);
        }

        public static RadShimControl CreateOutlineForm1(Bitmap image)
        {
            RadShimControl shim = new RadShimControl();
            if (image != null)
            {
                shim.BackgroundImage = image;
                shim.BackgroundImageLayout = ImageLayout.Stretch;
            }
            return shim;
        }

        internal static Control GetDeepestChild(Control control, Point screen)
        {
            foreach (Control child in control.Controls)
            {
                if (child.Visible && child.RectangleToScreen(child.ClientRectangle).Contains(screen))
                {
                    return GetDeepestChild(child, screen);
                }
            }
            return control;
        }
    }

    public static class TelerikPaintHelper
    {
        public static void DrawHalftoneLine(Control control, Rectangle rectangle)
        {
            ControlPaint.FillReversibleRectangle(control.RectangleToScreen(rectangle), Color.Black);
        }

        // The region of the pixels that are not of the transparent colour, gathered row by row from the top.
        public static Region GetRegionFromBmp(Bitmap bitmap, Color transparent, TransparencyMode mode)
        {
            Region region = new Region(Rectangle.Empty);
            int key = transparent.ToArgb();
            for (int y = 0; y < bitmap.Height; y++)
            {
                int start = -1;
                for (int x = 0; x <= bitmap.Width; x++)
                {
                    bool opaque = x < bitmap.Width && bitmap.GetPixel(x, y).ToArgb() != key;
                    if (opaque && start < 0)
                    {
                        start = x;
                    }
                    else if (!opaque && start >= 0)
                    {
                        region.Union(new Rectangle(start, y, x - start, 1));
                        start = -1;
                    }
                }
            }
            return region;
        }

        public static void DrawWindowMoveFrame(Rectangle rectangle)
        {
            ControlPaint.DrawReversibleFrame(rectangle, Color.Black, FrameStyle.Thick);
        }

        public static void DrawReversibleFrame(Rectangle rectangle)
        {
            ControlPaint.DrawReversibleFrame(rectangle, Color.Black, FrameStyle.Dashed);
        }

        public static void FillReversibleRectangle(Rectangle rectangle)
        {
            ControlPaint.FillReversibleRectangle(rectangle, Color.Black);
        }

        public static Bitmap GetControlBmp(Control control)
        {
            return GetControlBmp(control, new Rectangle(Point.Empty, control.Size));
        }

        // The part of the control's picture inside the rectangle (in the control's client coordinates).
        public static Bitmap GetControlBmp(Control control, Rectangle rectangle)
        {
            Bitmap result = new Bitmap(Math.Max(1, rectangle.Width), Math.Max(1, rectangle.Height));
            if (control.Width > 0 && control.Height > 0)
            {
                using (Bitmap whole = new Bitmap(control.Width, control.Height))
                using (Graphics g = Graphics.FromImage(result))
                {
                    control.DrawToBitmap(whole, new Rectangle(Point.Empty, control.Size));
                    g.DrawImage(whole, new Rectangle(Point.Empty, rectangle.Size), rectangle, GraphicsUnit.Pixel);
                }
            }
            return result;
        }
    }

    // A borderless, topmost window without a taskbar button, shown without taking the activation (drag outlines).
    public class RadShimControl : Form
    {
        public RadShimControl()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            this.BackColor = SystemColors.Highlight;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
    }
}
