/*
 * The constructor adds an application message filter, and Dispose removes it, so PreFilterMessage
 * sees keyboard messages before they reach the focused control. The selector is created on the
 * first accepted Ctrl+Tab and reused after that; Dispose releases it.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls.Docking.Assistance;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The quick navigator of a DockingManager: while UseQuickNavigator is set, Ctrl+Tab over the host form
    /// (or a form it owns) opens a DefaultDockableSelector, each further Tab selects the next window and
    /// releasing Ctrl activates the selected one.
    /// </summary>
    internal class QuickAccessManager : IMessageFilter, IDisposable
    {
        private DockingManager manager;
        private DefaultDockableSelector selector;

        public QuickAccessManager(DockingManager manager)
        {
            this.manager = manager;
            Application.AddMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (!this.manager.UseQuickNavigator)
            {
                return false;
            }

            // For WM_KEYDOWN and WM_KEYUP, WParam holds the virtual key code; ToInt64 before the
            // int cast works on both 32- and 64-bit processes. For other messages the value is not
            // used.
            Keys key = (Keys)(int)m.WParam.ToInt64();
            bool selectorVisible = this.selector != null && this.selector.IsVisible;

            // ModifierKeys must equal Control alone, so Ctrl+Shift+Tab does not match.
            if (m.Msg == NativeMethods.WM_KEYDOWN && key == Keys.Tab && Control.ModifierKeys == Keys.Control)
            {
                if (selectorVisible)
                {
                    this.selector.OnSelectNextWindow();
                    // Returning true swallows the Tab so the focused control does not also handle
                    // it.
                    return true;
                }

                Form hostForm = this.manager.FindForm();
                Control target = Control.FromChildHandle(m.HWnd);
                Form targetForm = target != null ? target.TopLevelControl as Form : null;
                // Only a form that is the host or is owned by it opens the selector; keystrokes in
                // any other form pass through.
                if (hostForm == null || targetForm == null || (targetForm != hostForm && targetForm.Owner != hostForm))
                {
                    return false;
                }

                if (this.selector == null)
                {
                    this.selector = new DefaultDockableSelector();
                    this.selector.SetDockingManager(this.manager);
                }

                this.selector.ShowSelector(hostForm);
                return true;
            }

            // Releasing Ctrl hides the selector with true, but the key-up is not swallowed, so it
            // still reaches its control.
            if (m.Msg == NativeMethods.WM_KEYUP && key == Keys.ControlKey && selectorVisible)
            {
                this.selector.HideSelector(true);
            }

            return false;
        }

        public void Dispose()
        {
            Application.RemoveMessageFilter(this);
            if (this.selector != null)
            {
                this.selector.Dispose();
                this.selector = null;
            }
        }
    }
}
