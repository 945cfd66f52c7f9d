// Stand-in for the Telerik element framework's Win32 interop (NativeMethods, SafeNativeMethods, UnsafeNativeMethods). Mono on
// Linux has no user32, so each call does its work through WinForms; the message numbers are the standard Win32 values.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public static class NativeMethods
    {
        public const int GWL_HWNDPARENT = -8;
        public static readonly HandleRef HWND_TOP = new HandleRef(null, IntPtr.Zero);

        public const int SWP_NOSIZE = 0x0001;
        public const int SWP_NOMOVE = 0x0002;
        public const int SWP_NOACTIVATE = 0x0010;
        public const int SWP_FRAMECHANGED = 0x0020;
        public const int SWP_SHOWWINDOW = 0x0040;
        public const int SWP_HIDEWINDOW = 0x0080;
        public const int SWP_DEFERERASE = 0x2000;

        public const int WM_MOVE = 0x0003;
        public const int WM_CANCELMODE = 0x001F;
        public const int WM_CONTEXTMENU = 0x007B;
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_NCLBUTTONUP = 0x00A2;
        public const int WM_NCLBUTTONDBLCLK = 0x00A3;
        public const int WM_NCRBUTTONDOWN = 0x00A4;
        public const int WM_NCRBUTTONUP = 0x00A5;
        public const int WM_NCRBUTTONDBLCLK = 0x00A6;
        public const int WM_NCMBUTTONDOWN = 0x00A7;
        public const int WM_NCMBUTTONUP = 0x00A8;
        public const int WM_KEYFIRST = 0x0100;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;
        public const int WM_KEYLAST = 0x0108;
        public const int WM_MOUSEFIRST = 0x0200;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
    }

    public static class SafeNativeMethods
    {
        // Moves, sizes, shows or hides the control behind the handle, as the flags say.
        public static bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y, int cx, int cy, int flags)
        {
            Control control = Control.FromHandle(hWnd.Handle);
            if (control == null)
            {
                return false;
            }
            if ((flags & NativeMethods.SWP_NOMOVE) == 0)
            {
                control.Location = new System.Drawing.Point(x, y);
            }
            if ((flags & NativeMethods.SWP_NOSIZE) == 0)
            {
                control.Size = new System.Drawing.Size(cx, cy);
            }
            if ((flags & NativeMethods.SWP_SHOWWINDOW) != 0)
            {
                control.Visible = true;
            }
            if ((flags & NativeMethods.SWP_HIDEWINDOW) != 0)
            {
                control.Visible = false;
            }
            return true;
        }
    }

    public static class UnsafeNativeMethods
    {
        private const int HTTRANSPARENT = -1;

        public static IntPtr GetActiveWindow()
        {
            Form form = Form.ActiveForm;
            return form == null ? IntPtr.Zero : form.Handle;
        }

        // GWL_HWNDPARENT makes the second window the owner of the first.
        public static IntPtr SetWindowLong(HandleRef hWnd, int nIndex, HandleRef dwNewLong)
        {
            Form form = Control.FromHandle(hWnd.Handle) as Form;
            if (form != null && nIndex == NativeMethods.GWL_HWNDPARENT)
            {
                Form owner = Control.FromHandle(dwNewLong.Handle) as Form;
                form.Owner = owner == form ? null : owner;
            }
            return IntPtr.Zero;
        }

        // There is no window device context to hand out; callers paint through WinForms instead.
        public static IntPtr GetWindowDC(HandleRef hWnd)
        {
            return IntPtr.Zero;
        }

        // Nothing was handed out by GetWindowDC, so there is nothing to give back.
        public static int ReleaseDC(HandleRef hWnd, HandleRef hDC)
        {
            return 1;
        }

        // The deepest visible control under the screen point, in the topmost open form that contains it and does not
        // let the mouse through (shims, and forms answering WM_NCHITTEST with HTTRANSPARENT).
        public static IntPtr WindowFromPoint(int x, int y)
        {
            System.Drawing.Point point = new System.Drawing.Point(x, y);
            Form found = null;
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    Form form = Application.OpenForms[i];
                    if (form.TopMost == (pass == 0) && form.Visible && !form.IsDisposed && form.Bounds.Contains(point) &&
                        !(form is RadShimControl) && !IsTransparentToMouse(form, point))
                    {
                        found = form;
                        break;
                    }
                }
            }
            if (found == null)
            {
                return IntPtr.Zero;
            }
            return TelerikHelper.GetDeepestChild(found, point).Handle;
        }

        private static bool IsTransparentToMouse(Form form, System.Drawing.Point point)
        {
            Message message = Message.Create(form.Handle, NativeMethods.WM_NCHITTEST, IntPtr.Zero, (IntPtr)((point.Y << 16) | (point.X & 0xFFFF)));
            object[] args = new object[] { message };
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
            return ((Message)args[0]).Result == (IntPtr)HTTRANSPARENT;
        }
    }

    // Stands in for user32's WM_MOUSEACTIVATE: on Windows a mouse button pressed over a window that is not the active
    // top-level one sends WM_MOUSEACTIVATE to it before the press, and DefWindowProc passes it up to each parent in turn.
    // Mono's X11 driver never sends it, so this filter, installed once by RadControl's static constructor, delivers it
    // to the pressed control and then to each of its parents, innermost first.
    internal sealed class MouseActivateFilter : IMessageFilter
    {
        private const int WM_MOUSEACTIVATE = 0x0021;
        private static readonly MethodInfo WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case NativeMethods.WM_LBUTTONDOWN:
                case NativeMethods.WM_RBUTTONDOWN:
                case 0x0207: // WM_MBUTTONDOWN
                case 0x00A1: // WM_NCLBUTTONDOWN
                case NativeMethods.WM_NCRBUTTONDOWN:
                case NativeMethods.WM_NCMBUTTONDOWN:
                    Control control = Control.FromChildHandle(m.HWnd);
                    if (control != null && control != Form.ActiveForm)
                    {
                        for (Control c = control; c != null; c = c.Parent)
                        {
                            WndProc.Invoke(c, new object[] { Message.Create(c.Handle, WM_MOUSEACTIVATE, IntPtr.Zero, IntPtr.Zero) });
                        }
                    }
                    break;
            }
            return false;
        }
    }
}
