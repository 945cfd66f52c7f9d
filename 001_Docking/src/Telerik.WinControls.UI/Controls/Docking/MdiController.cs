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

        public MdiController(DockingManager manager)
        {
            this.manager = manager;
            this.EndInit();
        }

        public void EndInit()
        {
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
            pane.Tag = child.FormBorderStyle;
            pane.MdiChildInternal = child;
            pane.Activated += new EventHandler(pane_Activated);
            pane.Closing += new CancelEventHandler(pane_Closing);
            child.FormClosed += new FormClosedEventHandler(child_FormClosed);
            this.panes.Add(child, pane);

            // the form stays an MDI child of the host form, shown inside its document pane; it may only be added
            // to a control that sits on the host form, so the pane does until the document area takes it
            child.FormBorderStyle = FormBorderStyle.None;
            child.Dock = DockStyle.Fill;
            this.hostForm.Controls.Add(pane);
            pane.Controls.Add(child);

            this.manager.SetDocument(pane);
            pane.Activate();
        }

        private void Release(Form child)
        {
            DocumentPane pane = this.panes[child];
            this.panes.Remove(child);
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
            e.Cancel = this.panes.ContainsKey(child);
        }

        private void child_FormClosed(object sender, FormClosedEventArgs e)
        {
            DocumentPane pane = this.panes[(Form)sender];
            this.Release((Form)sender);
            pane.Dispose();
        }

        /// <summary>
        /// Gives the forms back to the host form's MDI client, unless the host form is being disposed.
        /// </summary>
        public void Dispose()
        {
            if (this.hostForm == null)
            {
                return;
            }

            this.hostForm.MdiChildActivate -= new EventHandler(hostForm_MdiChildActivate);
            MdiClient client = null;
            foreach (Control control in this.hostForm.Controls)
            {
                if (control is MdiClient)
                {
                    client = (MdiClient)control;
                }
            }

            foreach (Form child in new List<Form>(this.panes.Keys))
            {
                DocumentPane pane = this.panes[child];
                this.Release(child);
                if (!this.hostForm.Disposing)
                {
                    pane.Controls.Remove(child);
                    child.Dock = DockStyle.None;
                    child.FormBorderStyle = (FormBorderStyle)pane.Tag;
                    client.Controls.Add(child);
                    pane.Dispose();
                }
            }

            this.hostForm = null;
        }
    }
}
