/*
 * A shaped top-level form that shows one docking guide bitmap and reports which dock position the
 * mouse is over. The bitmap comes from the themed guides element or, failing that, from an
 * embedded default resource. The colour of its top-left pixel marks the transparent background,
 * and the remaining pixels form the window region. Hit testing is made transparent, so
 * DockPosition polls the cursor against the region, and against fixed sub-rectangles for the
 * centre guide. When OSCorrection is true, the window keeps its frame and mouse coordinates are
 * shifted by the frame and caption sizes.
 */
using System.Drawing.Imaging;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking.Assistance
{
    internal class DockingGuidesForm : Form
    {
        /// <summary>
        /// Win32 message and hit-test codes handled in WndProc.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int WM_NCPAINT = 0x85;
        private const int HTTRANSPARENT = -1;

        internal RadDockingGuides radDockingGuidesControl1;
        private System.ComponentModel.IContainer components;
        protected Graphics graphics;
        protected Bitmap image;
        protected Region bitmapRegion;
        private DockPosition dockingGuidesPosition = DockPosition.Default;
        protected bool hottrackingShowed = false;
        /// <summary>
        /// Arrow areas of the centre guide bitmap, in that bitmap's pixel coordinates. A point
        /// inside the region but in none of these areas counts as Fill.
        /// </summary>
        readonly Rectangle RECT_LEFT_CENTER_GUIDE = new Rectangle(0, 29, 28, 29);
        readonly Rectangle RECT_RIGHT_CENTER_GUIDE = new Rectangle(60, 29, 30, 29);
        readonly Rectangle RECT_TOP_CENTER_GUIDE = new Rectangle(29, 0, 29, 28);
        readonly Rectangle RECT_BOTTOM_CENTER_GUIDE = new Rectangle(29, 60, 29, 30);
        readonly Rectangle RECT_TABBED_CENTER_GUIDE = new Rectangle(23, 23, 41, 42);

        /// <summary>
        /// Resource names that GetGuideImage(string) prefixes with the Docking resources namespace.
        /// They are used when the theme supplies no image for a guide.
        /// </summary>
        internal static string topImageDefault = "DockingGuidesTop.bmp";
        internal static string bottomImageDefault = "DockingGuidesBottom.bmp";
        internal static string leftImageDefault = "DockingGuidesLeft.bmp";
        internal static string rightImageDefault = "DockingGuidesRight.bmp";
        internal static string centerImageDefault = "DockingGuidesCenter.bmp";
        
        public DockingGuidesForm(DockPosition dockingGuidesPosition)
        {
            this.InitializeComponent();

            // The guides control must exist before GetGuideImage(DockPosition) runs below, because
            // that method reads the themed images from it.
            this.radDockingGuidesControl1 = new RadDockingGuides();
            this.radDockingGuidesControl1.GuidesElement.SetActiveGuide(dockingGuidesPosition);
            this.radDockingGuidesControl1.GuidesElement.ThemeChanged += new EventHandler(radDockingGuidesControl1_ThemeChanged);
            this.radDockingGuidesControl1.BeginInit();
            this.radDockingGuidesControl1.EndInit();

            this.StartPosition = FormStartPosition.Manual;
            // When OSCorrection is true, the default frame and caption are kept. This is why the
            // mouse tests add the frame and caption sizes.
            if (!this.OSCorrection)
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.MinimizeBox = false;
                this.MaximizeBox = false;
                this.ControlBox = false;
                this.ShowInTaskbar = false;
            }

            this.TopLevel = true;
            this.dockingGuidesPosition = dockingGuidesPosition;
            this.image = GetGuideImage(dockingGuidesPosition);
            // The region is built first because SetRegion does nothing while bitmapRegion is null.
            CreateRegion();
            SetRegion();
        }

        /// <summary>
        /// Is current instance of docking guide the one in the middle of the docking guides form
        /// </summary>
        internal bool IsGuideCenter
        {
            get { return dockingGuidesPosition == DockPosition.Fill; }
        }

        /// <summary>
        /// Get the current hot docking position form its position
        /// </summary>
        internal DockPosition DockPosition
        {
            get
            {
                // Returns Default whenever the cursor is outside the shaped region, so Default
                // means that no guide is hot.
                if (!this.IsMouseOver)
                {
                    return DockPosition.Default;
                }

                if (this.IsGuideCenter)
                {
                    // Example: a point at (10, 40) lies outside the bottom area (y 60 to 89) but
                    // inside the left one (x 0 to 27, y 29 to 57), giving Left. A point at (40,
                    // 40) matches none of the four areas and gives Fill.
                    Point formLocation = this.PointToClient(Control.MousePosition);

                    // Converts client coordinates to window coordinates, in which the guide
                    // rectangles and the window region are expressed, when the frame is kept.
                    if (this.OSCorrection)
                    {
                        formLocation.X += SystemInformation.FrameBorderSize.Width;
                        formLocation.Y += SystemInformation.FrameBorderSize.Height +
                            SystemInformation.CaptionHeight;
                    }
                    
                    if (RECT_BOTTOM_CENTER_GUIDE.Contains(formLocation))
                    {
                        return DockPosition.Bottom;
                    }
                    else
                        if (RECT_LEFT_CENTER_GUIDE.Contains(formLocation))
                        {
                            return DockPosition.Left;
                        }
                        else
                            if (RECT_RIGHT_CENTER_GUIDE.Contains(formLocation))
                            {
                                return DockPosition.Right;
                            }
                            else
                                if (RECT_TOP_CENTER_GUIDE.Contains(formLocation))
                                {
                                    return DockPosition.Top;
                                }
                                else
                                {
                                    return DockPosition.Fill;
                                }
                }

                // Edge guides report the fixed position they were created for.
                return this.dockingGuidesPosition;
            }
        }

        /// <summary>
        /// Is mouse over this docking guide
        /// </summary>
        internal bool IsMouseOver
        {
            get 
            {
                // Locks on the form instance while testing. A disposed or disposing form fails
                // IsValid and reports no hover.
                lock (this)
                {
                    if (!this.IsValid)
                    {
                        return false;
                    }

                    Point formLocation = this.PointToClient(Control.MousePosition);
                    if (this.OSCorrection)
                    {
                        formLocation.X += SystemInformation.FrameBorderSize.Width;
                        formLocation.Y += SystemInformation.FrameBorderSize.Height +
                            SystemInformation.CaptionHeight;
                    }

                    // Region is the clone assigned in SetRegion, so only non-transparent bitmap
                    // pixels count as being over the guide.
                    return this.Region.IsVisible(formLocation);
                }
            }
        }

        internal bool IsValid
        {
            get
            {
                if (this.IsDisposed || this.Disposing)
                {
                    return false;
                }


                return true;
            }
        }

        /// <summary>
        /// Checks major version. 
        /// </summary>
        internal bool OSCorrection
        {
            get
            {
                // True for major versions below 5 and for 5.0. For example, 5.1 and 6.0 give
                // false, so the borderless layout is used.
                return Environment.OSVersion.Version.Major < 5 ||
                    (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor < 1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the GDI objects this form created and detaches the theme handler before the
            // guides control is disposed.
            if (BackgroundImage != null)
            {
                BackgroundImage.Dispose();
                BackgroundImage = null;
            }

            if (graphics != null)
            {
                graphics.Dispose();
                graphics = null;
            }

            if (bitmapRegion != null)
            {
                bitmapRegion.Dispose();
            }

            if (image != null)
            {
                image.Dispose();
            }

            if (this.radDockingGuidesControl1 != null)
            {
                this.radDockingGuidesControl1.GuidesElement.ThemeChanged -= new EventHandler(radDockingGuidesControl1_ThemeChanged);
                this.radDockingGuidesControl1.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        public Bitmap Image
        {
            get
            {
                return image;
            }

            set
            {
                // Null and the current bitmap are ignored. The setter does not rebuild the region
                // or background; only the constructor and the theme handler do that.
                if (value != null && value != image)
                {
                    image = value;
                }
            }
        }

        private Graphics Graphics
        {
            get
            {
                // Created on first use and kept for the form's lifetime; Dispose releases it.
                if (graphics == null)
                {
                    graphics = this.CreateGraphics();                    
                }
                
                return graphics;
            }
        }

        void radDockingGuidesControl1_ThemeChanged(object sender, EventArgs e)
        {
            // A theme change reloads the bitmap and reshapes the form. If no bitmap is found, the
            // current image and region stay. The old bitmap is disposed only after the new one is
            // assigned and the region rebuilt.
            Bitmap guideBitmap = GetGuideImage(this.dockingGuidesPosition);
            if (guideBitmap != null)
            {
                Bitmap oldImage = this.image;
                this.image = guideBitmap;
                this.CreateRegion();
                this.SetRegion();

                if (oldImage != null)
                {
                    oldImage.Dispose();
                }
            }
        }

        internal static Bitmap GetGuideImage(string resourceUri)
        {
            string imageName = "Telerik.WinControls.Docking.Resources." + resourceUri;
            Bitmap tmpImage = null;
            System.IO.Stream stream = null;
            try
            {
                // The decoded bitmap is copied so that the result does not depend on the stream.
                // The stream and the temporary bitmap are both released in finally.
                stream = TelerikHelper.GetStreamFromResource(typeof(DockingGuidesForm).Module.Assembly, imageName);

                if (stream != null)
                {
                    tmpImage = System.Drawing.Image.FromStream(stream) as Bitmap;
                }
                // If the resource is missing or is not a bitmap, tmpImage is null and the copy
                // constructor throws, so the catch leads to a null result.
                return new Bitmap(tmpImage);
            }
            catch (Exception)
            {
                tmpImage = null;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }

                if (tmpImage != null)
                {
                    tmpImage.Dispose();
                }
            }
            // Reached only after the catch, so the result is null.
            return tmpImage;
        }

        protected Bitmap GetGuideImage(DockPosition dockingGuidesPosition)
        {
            string fileName = null;
            // Themed images are copied, so disposing this form's image leaves the theme's image
            // intact. Otherwise the matching default resource is loaded. Default, the Left and Top
            // combination and any other value give null.
            switch (dockingGuidesPosition)
            {
                case DockPosition.Bottom:
                    if (this.radDockingGuidesControl1.GuidesElement.BottomGuide.Image != null)
                    {
                        return new Bitmap(this.radDockingGuidesControl1.GuidesElement.BottomGuide.Image);
                    }
                    fileName = bottomImageDefault;
                    break;
                case DockPosition.Fill:
                    if (this.radDockingGuidesControl1.GuidesElement.CenterGuide.Image != null)
                    {
                        return new Bitmap(this.radDockingGuidesControl1.GuidesElement.CenterGuide.Image);
                    }
                    fileName = centerImageDefault;
                    break;
                case DockPosition.Left:
                    if (this.radDockingGuidesControl1.GuidesElement.LeftGuide.Image != null)
                    {
                        return new Bitmap(this.radDockingGuidesControl1.GuidesElement.LeftGuide.Image);
                    }
                    fileName = leftImageDefault;
                    break;
                case DockPosition.Right:
                    if (this.radDockingGuidesControl1.GuidesElement.RightGuide.Image != null)
                    {
                        return new Bitmap(this.radDockingGuidesControl1.GuidesElement.RightGuide.Image);
                    }
                    fileName = rightImageDefault;
                    break;
                case DockPosition.Top:
                    if (this.radDockingGuidesControl1.GuidesElement.TopGuide.Image != null)
                    {
                        return new Bitmap(this.radDockingGuidesControl1.GuidesElement.TopGuide.Image);
                    }
                    fileName = topImageDefault;
                    break;
                case DockPosition.Left | DockPosition.Top:
                    break;
            }

            if (fileName == null)
            {
                return null;
            }

            return GetGuideImage(fileName);
        }

        protected virtual void SetRegion()
        {
            if (bitmapRegion != null)
            {
                // The form is sized to the bitmap so the region lines up with it. The region is
                // cloned so that CreateRegion can dispose bitmapRegion on a later theme change
                // without touching the form's region.
                this.BackgroundImage = image;
                this.Size = new Size(this.image.Width, this.image.Height);
                this.Region = bitmapRegion.Clone();
            }
        }

		protected virtual void CreateRegion()
		{				
			if (bitmapRegion != null)
			{
				bitmapRegion.Dispose();
			}

            // The colour of pixel (0, 0) is treated as the transparent background, so each guide
            // bitmap needs that colour in its top-left corner.
            bitmapRegion = TelerikPaintHelper.GetRegionFromBmp(image, image.GetPixel(0, 0), Helpers.TransparencyMode.UpDown);
		}

        protected override void WndProc(ref Message message)
        {
            switch (message.Msg)
            {
                case WM_NCHITTEST:
                    // HTTRANSPARENT makes the system send mouse input to the window beneath in the
                    // same thread. Hover is found by polling in IsMouseOver instead.
                    message.Result = (IntPtr)HTTRANSPARENT;
                    break;
                case WM_NCPAINT:
                    // Returning zero without the default handler suppresses the system's
                    // non-client frame painting.
                    message.Result = new IntPtr(0);
                    break;
                default:
                    base.WndProc(ref message);
                    break;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (this.OSCorrection)
            {
                // When the frame is kept, the bitmap is drawn through the whole-window device
                // context, so it starts at the window's top-left corner and covers the frame and
                // caption. The context is released afterwards.
                IntPtr dc = UnsafeNativeMethods.GetWindowDC(new HandleRef(this, this.Handle));
                using (Graphics g = Graphics.FromHdc(dc))
                {
                    if (image != null)
                    {
                        g.DrawImage(this.image, new Rectangle(Point.Empty, this.BackgroundImage.Size));
                    }
                }
                UnsafeNativeMethods.ReleaseDC(new HandleRef(this, this.Handle), new HandleRef(null, dc));
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DockingGuidesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "DockingGuidesForm";
            this.Text = "DockingGuidesTest";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
