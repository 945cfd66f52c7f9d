using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The tool form that holds floating windows: it has its own DockSite of FloatingContainerSite type,
    /// can itself be dragged and docked, and takes its site out of the manager's DockingSites when it goes away.
    /// </summary>
    public class FloatContainer : Form, IDockable, IDraggable
    {
        /// <summary>
        /// The WParam of WM_NCLBUTTONDOWN holds the hit-test code, and HTCAPTION marks the caption
        /// bar.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 2;

        private DockingManager manager;
        private DockSite site;
        private Guid id = Guid.NewGuid();
        private DockPosition dockPosition = DockPosition.Default;
        private string description;
        /// <summary>
        /// Starts at StartupSize, which is 150 x 300.
        /// </summary>
        private Size preferredDockSize = StartupSize;
        private Image image;

        public FloatContainer(DockingManager manager)
        {
            this.manager = manager;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            // A new site is made so the form works at once. InitializeSite can later swap in a
            // site read back from a saved layout.
            this.site = new DockSite();
            this.InitSite();
            this.Controls.Add(this.site);
        }

        /// <summary>
        /// Returns a new Size on every call.
        /// </summary>
        public static Size StartupSize
        {
            get { return new Size(150, 300); }
        }

        public IDockingSite DockingSite
        {
            get { return this.site; }
        }

        /// <summary>
        /// Takes over a site, e.g. one read back from a saved layout, in place of its own.
        /// </summary>
        public void InitializeSite(DockSite site)
        {
            // The old site leaves Controls before it is disposed. The new site is not added here;
            // OnLoad adds it once the form shows.
            this.Controls.Remove(this.site);
            this.site.Dispose();
            this.site = site;
            this.InitSite();
        }

        private void InitSite()
        {
            this.site.InitSiteType(DockingSiteType.FloatingContainerSite);
            this.site.DockingManager = this.manager;
            this.site.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// A site read back from a saved layout joins the form when it shows: by then the manager has rebuilt it,
        /// and its saved location has placed the form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // This guard keeps the site made in the constructor from being added twice.
            if (this.site.Parent != this)
            {
                this.Controls.Add(this.site);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// What a drop of this container docks: its only window, the LayoutList of its only tab group,
        /// or else the node of its layout tree.
        /// </summary>
        public object GetDraggedDockableInstance()
        {
            // Uses the root's left child, and the right child only when the left one is null.
            // Returns null if both are null. RootNode itself must not be null.
            BinaryNode<LayoutList> node = this.site.RootNode.Left != null ? this.site.RootNode.Left : this.site.RootNode.Right;

            if (node != null && node.IsLeaf)
            {
                // A single window is dragged on its own; several windows are dragged as their
                // whole LayoutList.
                return node.Value.Count == 1 ? (object)node.Value[0] : node.Value;
            }
            return node;
        }

        protected override void WndProc(ref Message m)
        {
            // A press on the caption starts the manager's drag instead of the Windows move loop.
            // The message is swallowed so the system does not move the form as well.
            if (m.Msg == WM_NCLBUTTONDOWN && (int)m.WParam == HTCAPTION && this.manager.AllowDrag)
            {
                // Brings the form forward before the drag begins.
                this.Activate();
                ((DragManager)this.manager.DragManager).BeginDrag(Control.MousePosition, this, null);
                return;
            }
            // After the drag ends, the button-up message still goes on to the base handler.
            if (m.Msg == NativeMethods.WM_NCLBUTTONUP && this.manager.DragManager.Dragging)
            {
                ((DragManager)this.manager.DragManager).EndDrag(Control.MousePosition);
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Takes the site out of the manager's list before the base disposal tears down the
                // child controls.
                this.manager.DockingSites.Remove(this.site);
            }
            base.Dispose(disposing);
        }

        #region IDockable Members

        public DockState DockState
        {
            get { return DockState.Floating; }
            // The value is ignored, because a FloatContainer always reports Floating.
            set { }
        }

        public DockType DockType
        {
            get { return DockType.ToolWindow; }
        }

        public DockPosition DockPosition
        {
            get { return this.dockPosition; }
            set { this.dockPosition = value; }
        }

        public IDockManager DockManager
        {
            get { return this.manager; }
        }

        public Guid ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public Size PreferredDockSize
        {
            get { return this.preferredDockSize; }
            set { this.preferredDockSize = value; }
        }

        /// <summary>
        /// The float size is the form's client size, so setting it resizes the form.
        /// </summary>
        public Size PreferredFloatSize
        {
            get { return this.ClientSize; }
            set { this.ClientSize = value; }
        }

        public Image Image
        {
            get { return this.image; }
            set { this.image = value; }
        }

        public ILayoutPresenter DefaultPresenter
        {
            get { return null; }
        }

        #endregion

        #region IDraggable Members

        public Rectangle DragableFrame
        {
            get { return this.Bounds; }
        }

        public void OnDragBegan()
        {
        }

        public void OnDragEnded()
        {
        }

        #endregion
    }
}
