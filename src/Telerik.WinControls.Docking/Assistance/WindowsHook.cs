using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking.Assistance
{
    /// <summary>
    /// Reports the application's left mouse clicks as a WH_MOUSE_LL hook would. Mono on Linux has no user32 hooks,
    /// so the clicks are taken from the WinForms message loop through a message filter.
    /// </summary>
    public class WindowsHook : IMessageFilter
    {
        /// <summary>
        /// Only this message is turned into a hook notification; every other message passes through
        /// untouched.
        /// </summary>
        public const int WM_LBUTTONDOWN = 0x201;

        public enum HookType
        {
            WH_MOUSE_LL = 14
        }

        public delegate bool HookEventHandler(object sender, HookEventArgs e);

        public struct POINT
        {
            public int x;
            public int y;
        }

        public struct MSLLHOOKSTRUCT
        {
            public POINT pt;
        }

        /// <summary>
        /// The hook type is not stored or checked, so a filter built with any value reports
        /// left-button-down clicks.
        /// </summary>
        public WindowsHook(HookType hookType)
        {
        }

        public event HookEventHandler HookInvoked;

        public void Install()
        {
            Application.AddMessageFilter(this);
        }

        public void Uninstall()
        {
            Application.RemoveMessageFilter(this);
        }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_LBUTTONDOWN || this.HookInvoked == null)
            {
                return false;
            }

            // lParam holds the client coordinates of the click; the hook reports screen coordinates
            Point point = new Point((short)m.LParam.ToInt64(), (short)(m.LParam.ToInt64() >> 16));
            // FromHandle is null for windows WinForms does not own; the point then stays in client
            // coordinates.
            Control control = Control.FromHandle(m.HWnd);
            if (control != null)
            {
                point = control.PointToScreen(point);
            }

            MSLLHOOKSTRUCT hookStruct = new MSLLHOOKSTRUCT();
            hookStruct.pt.x = point.X;
            hookStruct.pt.y = point.Y;
            // The struct goes into unmanaged memory so handlers can read lParam as they would a
            // hook's lParam. The block is freed as soon as the handlers return, so they must not
            // keep the pointer.
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MSLLHOOKSTRUCT)));
            try
            {
                Marshal.StructureToPtr(hookStruct, lParam, false);
                // wParam carries the message id (0x201), the way a low-level mouse hook passes it.
                this.HookInvoked(this, new HookEventArgs(new IntPtr(m.Msg), lParam));
            }
            finally
            {
                Marshal.FreeHGlobal(lParam);
            }

            // Always false, so the click still reaches its window; the filter only observes.
            return false;
        }
    }

    public class HookEventArgs : EventArgs
    {
        public readonly IntPtr wParam;
        public readonly IntPtr lParam;

        public HookEventArgs(IntPtr wParam, IntPtr lParam)
        {
            this.wParam = wParam;
            this.lParam = lParam;
        }
    }
}
