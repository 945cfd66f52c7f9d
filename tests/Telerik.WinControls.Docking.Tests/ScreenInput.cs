/*
 * Sends real pointer, button and key events to the X display through XTest, so the application's
 * message filters receive them as if a user had acted, and places a form with a filled
 * DockingManager at the screen origin. After each event, and after each change to the form, Pump
 * flushes the display and runs the WinForms message loop for a while, so the effects have settled
 * before a test looks at them. One display connection is opened statically and shared by every
 * call. Static helpers find elements by class and turn element and control bounds into screen
 * points that MoveTo and Click can aim at.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// Real mouse and keyboard input on the X display (XTest), so that the message filters of the drag manager,
    /// the quick navigator and the menus see what a user does; and a host form with a DockingManager at a known place on the screen.
    /// </summary>
    internal sealed class ScreenHost : IDisposable
    {
        /// <summary>
        /// X keysyms, not WinForms key codes; Key turns them into keycodes before sending.
        /// </summary>
        public const int ControlKey = 0xffe3, TabKey = 0xff09, EscapeKey = 0xff1b;

        /// <summary>
        /// A null name makes Xlib open the display named by the DISPLAY environment variable; this
        /// one connection carries every fake event.
        /// </summary>
        private static readonly IntPtr Display = XOpenDisplay(IntPtr.Zero);

        public readonly Form Form = new Form();
        public readonly DockingManager Manager = new DockingManager();

        public ScreenHost(bool mdiContainer = false)
        {
            // Manual start position lets the Bounds below stick when the form is shown, so client
            // and screen coordinates stay predictable.
            this.Form.StartPosition = FormStartPosition.Manual;
            this.Form.Bounds = new Rectangle(0, 0, 800, 600);
            this.Form.IsMdiContainer = mdiContainer;
            this.Manager.Dock = DockStyle.Fill;
            ((ISupportInitialize)this.Manager).BeginInit();
            this.Manager.AutoDetectMdiChildForms = mdiContainer;
            this.Form.Controls.Add(this.Manager);
            ((ISupportInitialize)this.Manager).EndInit();
            this.Form.Show();
            // Lets the form finish showing and laying out before the constructor returns.
            Pump();
        }

        public DockPanel Dock(string text, DockPosition position)
        {
            DockPanel panel = new DockPanel();
            panel.Text = text;
            this.Manager.SetDock(panel, position);
            // Pumps so the new panel is laid out and on screen before the caller measures or
            // clicks it.
            Pump();
            return panel;
        }

        public DocumentPane Document(string text)
        {
            DocumentPane document = new DocumentPane();
            document.Text = text;
            this.Manager.SetDocument(document);
            Pump();
            return document;
        }

        /// <summary>
        /// Looks only at the manager's direct child controls and returns the first auto-hide strip
        /// docked on that side, or null when nothing is pinned there.
        /// </summary>
        public AutoHideTabStrip Strip(DockStyle side)
        {
            foreach (Control control in this.Manager.Controls)
            {
                if (control is AutoHideTabStrip && control.Dock == side)
                {
                    return (AutoHideTabStrip)control;
                }
            }
            return null;
        }

        /// <summary>
        /// Assumes the window's default presenter is a DockPresenterControl; any other presenter
        /// makes the cast throw.
        /// </summary>
        public static DockPresenterElement Presenter(DockWindow window)
        {
            return ((DockPresenterControl)window.DefaultPresenter).DockPresenterElement;
        }

        /// <summary>
        /// Depth-first and pre-order: the element itself is checked before its children, the first
        /// match wins, and null comes back when the whole subtree has none.
        /// </summary>
        public static RadElement FindByClass(RadElement element, string className)
        {
            if (element.Class == className)
            {
                return element;
            }
            foreach (RadElement child in element.Children)
            {
                RadElement found = FindByClass(child, className);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static Rectangle ScreenBounds(Control control)
        {
            return control.RectangleToScreen(control.ClientRectangle);
        }

        /// <summary>
        /// Integer halves, so for (0,0,800,600) this gives (400,300); odd sizes round down.
        /// </summary>
        public static Point Center(Rectangle r)
        {
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        // The colour of one pixel on the screen.
        public static Color ScreenPixel(Point p)
        {
            using (Bitmap pixel = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(pixel))
                {
                    g.CopyFromScreen(p, Point.Empty, new Size(1, 1));
                }
                return pixel.GetPixel(0, 0);
            }
        }

        public static void MoveTo(Point p)
        {
            // Screen -1 keeps the pointer on the screen it is already on; the zero delay sends the
            // event at once.
            XTestFakeMotionEvent(Display, -1, p.X, p.Y, IntPtr.Zero);
            Pump();
        }

        // Button 1 is the left, 2 the middle and 3 the right mouse button.
        public static void Button(bool down, uint button = 1)
        {
            XTestFakeButtonEvent(Display, button, down, IntPtr.Zero);
            Pump();
        }

        public static void Click(Point p)
        {
            MoveTo(p);
            Button(true);
            Button(false);
        }

        // Two clicks queued at once, so that the second comes before the first is handled: a fast double-click.
        public static void DoubleClick(Point p)
        {
            MoveTo(p);
            for (int i = 0; i < 4; i++)
            {
                // Even i presses and odd i releases, giving press, release, press, release;
                // nothing is flushed until Pump, so all four arrive together.
                XTestFakeButtonEvent(Display, 1, i % 2 == 0, IntPtr.Zero);
            }
            Pump();
        }

        // The middle of an element on the screen.
        public static Point Center(RadElement element)
        {
            // ControlBoundingRectangle is in the hosting control's client coordinates, so the
            // centre is converted through that control to screen coordinates.
            return element.ElementTree.Control.PointToScreen(Center(element.ControlBoundingRectangle));
        }

        public static void Click(RadElement element)
        {
            Click(Center(element));
        }

        public static void Key(int keysym, bool down)
        {
            // XTest takes keycodes, so the keysym is first looked up in the display's current
            // keyboard mapping.
            XTestFakeKeyEvent(Display, XKeysymToKeycode(Display, (IntPtr)keysym), down, IntPtr.Zero);
            Pump();
        }

        /// <summary>
        /// Flushes the queued X events, then runs ten rounds of a 10 ms sleep and DoEvents, about
        /// 100 ms in all, so events that arrive late are handled too.
        /// </summary>
        public static void Pump()
        {
            XFlush(Display);
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(10);
                Application.DoEvents();
            }
        }

        public void Dispose()
        {
            this.Form.Close();
            this.Form.Dispose();
            // Pumps after disposing so close and destroy messages are handled before the next test
            // opens a form.
            Pump();
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, IntPtr delay);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, IntPtr delay);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, IntPtr delay);
    }
}
