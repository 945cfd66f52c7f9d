/*
 * A borderless, topmost selector form that closes itself when the left mouse button goes down
 * anywhere outside it. A low-level mouse hook is installed each time the form becomes visible and
 * removed when it is hidden or disposed. The hook handler compares the click's screen point with
 * Bounds and calls HideSelector without selection. Subclasses supply the list behaviour through
 * OnSelectWindow and OnSelectNextWindow.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking.Assistance
{
    public class DockableSelectorBase : Form, IDockableSelector
    {
        /// <summary>
        /// Window class style that gives the form a drop shadow. CreateParams adds it only when
        /// DropShadowSupported is true.
        /// </summary>
        private const int CS_DROPSHADOW = 0x20000;
        protected DockingManager dockingManager;
        private WindowsHook hookMouse;
        private System.ComponentModel.IContainer components;

        public DockableSelectorBase()
        {
            this.InitializeComponent();

            // A low-level mouse hook sees clicks system-wide, so clicks in other applications also
            // dismiss the form.
            this.hookMouse = new WindowsHook(WindowsHook.HookType.WH_MOUSE_LL);
            this.hookMouse.HookInvoked += new WindowsHook.HookEventHandler(hookMouse_HookInvoked);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (DesignMode)
            {
                return;
            }
            if (this.Visible)
            {
                this.hookMouse.Install();
            }
            else
            {
                this.hookMouse.Uninstall();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is detached and the hook uninstalled whatever the disposing flag is, so
            // the hook does not keep calling into a disposed form.
            this.hookMouse.HookInvoked -= hookMouse_HookInvoked;
            this.hookMouse.Uninstall();

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private bool hookMouse_HookInvoked(object sender, HookEventArgs e)
        {
            if ((Int32)e.wParam == WindowsHook.WM_LBUTTONDOWN)
            {
                // lParam points to the hook's mouse data, whose point is in screen coordinates.
                // Bounds uses the same coordinates for a top-level form.
                WindowsHook.MSLLHOOKSTRUCT hookedMouse = (WindowsHook.MSLLHOOKSTRUCT)Marshal.PtrToStructure(e.lParam, typeof(WindowsHook.MSLLHOOKSTRUCT));
                Point screenPoint = new Point(hookedMouse.pt.x, hookedMouse.pt.y);

                if (!this.Bounds.Contains(screenPoint))
                {
                    HideSelector(false);
                }
            }
            return true;
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
            get
            {
                CreateParams cp = base.CreateParams;
                if (DockableSelectorBase.DropShadowSupported)
                {
                    cp.ClassStyle |= CS_DROPSHADOW;
                }
                return cp;
            }
        }

        public static bool DropShadowSupported
        {
            get { return DockableSelectorBase.IsWindowsXPOrAbove; }
        }

        public static bool IsWindowsXPOrAbove
        {
            get
            {
                OperatingSystem OSVersion = Environment.OSVersion;

                bool IsNT = OSVersion.Platform == PlatformID.Win32NT;
                return IsNT && OSVersion.Version.CompareTo(new Version(5, 1, 0, 0)) >= 0;
            }
        }

        #region IDockableSelector Members
        public virtual void SetDockingManager(IDockManager manager)
        {
            // A manager that is not a DockingManager throws InvalidCastException here. Subclasses
            // use the concrete type's GetManagedDockables and PrimarySite.
            this.dockingManager = (DockingManager)manager;
        }

        public virtual void ShowSelector(Form owner)
        {
            // The owner argument is not used. Setting Visible triggers OnVisibleChanged, which
            // installs the hook.
            if (!this.Visible)
            {
                this.Visible = true;
            }
        }

        public virtual void HideSelector(bool selectWindow)
        {
            // Because this acts only while visible, a second call does not activate a window
            // twice. An example is a hook click arriving after an item click.
            if (this.Visible)
            {
                this.Visible = false;
                if (selectWindow)
                {
                    OnSelectWindow();
                }
            }
        }

        public virtual void OnSelectWindow()
        {
        }

        public virtual void OnSelectNextWindow()
        {
        }

        public bool IsVisible
        {
            get { return this.Visible; }
        }

        public Rectangle FormBounds
        {
            get { return this.Bounds; }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DockableSelectorBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(331, 274);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DockableSelectorBase";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DockingNavigationForm";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
