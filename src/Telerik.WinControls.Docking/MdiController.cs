using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Takes the MDI child forms of the DockingManager's host form into the document area, each in a DocumentPane,
    /// follows the children opened and closed later and hands their activation to the manager.
    /// </summary>
    internal class MdiController : IDisposable
    {
        private DockingManager manager;
        private Form hostForm;
        private Dictionary<Form, DocumentPane> panes = new Dictionary<Form, DocumentPane>();

        /// <summary>
        /// When the manager is on no form yet, EndInit hooks nothing, so it has to run again once
        /// the manager has a form.
        /// </summary>
        public MdiController(DockingManager manager)
        {
            this.manager = manager;
            this.EndInit();
        }

        public void EndInit()
        {
            // The MdiChildActivate handler is added only the first time a form is found; later
            // calls only take new children.
            if (this.hostForm == null)
            {
                this.hostForm = this.manager.FindForm();
                if (this.hostForm == null)
                {
                    return;
                }

                this.hostForm.MdiChildActivate += new EventHandler(hostForm_MdiChildActivate);
            }

            this.TakeMdiChildren();
        }

        private void hostForm_MdiChildActivate(object sender, EventArgs e)
        {
            this.TakeMdiChildren();
        }

        private void TakeMdiChildren()
        {
            // Children that are hidden or already in a pane are skipped, so a repeated activation
            // event takes no form twice.
            foreach (Form child in this.hostForm.MdiChildren)
            {
                if (child.Visible && !this.panes.ContainsKey(child))
                {
                    this.TakeMdiChild(child);
                }
            }
        }

        private void TakeMdiChild(Form child)
        {
            DocumentPane pane = new DocumentPane();
            pane.Text = child.Text;
            pane.MdiChildInternal = child;
            pane.Activated += new EventHandler(pane_Activated);
            pane.Closing += new CancelEventHandler(pane_Closing);
            child.FormClosed += new FormClosedEventHandler(child_FormClosed);
            this.panes.Add(child, pane);

            // the form stays in the host form's MDI client, where the host form finds its active MDI child; Mono keeps
            // an MDI child's window there, so the form's controls move into its document pane
            while (child.Controls.Count > 0)
            {
                // Adding a control to the pane takes it out of the form's collection, so index 0
                // is always the next control.
                pane.Controls.Add(child.Controls[0]);
            }

            this.manager.SetDocument(pane);
            pane.Activate();
        }

        private void Release(Form child)
        {
            DocumentPane pane = this.panes[child];
            this.panes.Remove(child);
            // A new delegate to the same method and target compares equal, so -= removes the
            // handler added in TakeMdiChild.
            pane.Activated -= new EventHandler(pane_Activated);
            pane.Closing -= new CancelEventHandler(pane_Closing);
            child.FormClosed -= new FormClosedEventHandler(child_FormClosed);
            this.manager.RemoveDocument(pane);
        }

        private void pane_Activated(object sender, EventArgs e)
        {
            this.manager.OnMdiChildActivateInternal(((DocumentPane)sender).MdiChildInternal, e);
        }

        private void pane_Closing(object sender, CancelEventArgs e)
        {
            // closing the document closes its form, which removes the document unless the form refuses
            Form child = ((DocumentPane)sender).MdiChildInternal;
            child.Close();
            // FormClosed releases the child from panes; if the child is still there, the form
            // refused to close, so the document stays open.
            e.Cancel = this.panes.ContainsKey(child);
        }

        private void child_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The pane is read first, since Release removes the entry.
            DocumentPane pane = this.panes[(Form)sender];
            this.Release((Form)sender);
            pane.Dispose();
        }

        /// <summary>
        /// Gives the forms back their controls, unless the host form is being disposed.
        /// </summary>
        public void Dispose()
        {
            if (this.hostForm == null)
            {
                return;
            }

            this.hostForm.MdiChildActivate -= new EventHandler(hostForm_MdiChildActivate);
            // The keys are copied because Release removes entries while the loop runs.
            foreach (Form child in new List<Form>(this.panes.Keys))
            {
                DocumentPane pane = this.panes[child];
                this.Release(child);
                // While the host form is disposing, the controls are not given back and the panes
                // are not disposed here.
                if (!this.hostForm.Disposing)
                {
                    while (pane.Controls.Count > 0)
                    {
                        child.Controls.Add(pane.Controls[0]);
                    }
                    pane.Dispose();
                }
            }

            // With hostForm null, a second Dispose does nothing.
            this.hostForm = null;
        }
    }
}
