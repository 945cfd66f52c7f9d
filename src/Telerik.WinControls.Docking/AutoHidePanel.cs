/*
 * Shows the content of one auto-hidden tab in a popup panel attached to an edge, with a splitter
 * strip SPLITTER_SIZE pixels wide on its inner edge. The Tab setter moves the previous content
 * into an invisible holder control and adds the new content beside a DockPresenterControl that
 * draws the caption. OnLayout fits the presenter into the area left after the strip, then fits the
 * content to the presenter's client bounds. A left-button drag on the grip strip tracks a splitter
 * position in parent coordinates, draws a halftone bar, and on mouse up resizes the panel and
 * stores the size in the content's AutoHideSize. WM_MOUSEACTIVATE inside the content marks the
 * panel active and raises Activate, and GetAnimationFlags builds the Win32 AnimateWindow flags for
 * showing and hiding from the docked edge.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Telerik.WinControls.Docking;

namespace Telerik.WinControls.Docking
{
    [ToolboxItem(false)]
    public class AutoHidePanel : Control
    {
        /// <summary>
        /// These bits mirror the Win32 AnimateWindow flags: direction bits, AW_CENTER, AW_HIDE,
        /// AW_ACTIVATE, and the AW_SLIDE or AW_BLEND effect.
        /// </summary>
        [Flags]
        internal enum AnimateWindowFlags
        {
            AW_HOR_POSITIVE = 0x0001,
            AW_HOR_NEGATIVE = 0x0002,
            AW_VER_POSITIVE = 0x0004,
            AW_VER_NEGATIVE = 0x0008,
            AW_CENTER = 0x0010,
            AW_HIDE = 0x00010000,
            AW_ACTIVATE = 0x00020000,
            AW_SLIDE = 0x00040000,
            AW_BLEND = 0x00080000,
        }

        private const uint WM_PRINT = 0x0317;
        private const uint WM_PRINTCLIENT = 0x0318;
        private const uint WM_MOUSEACTIVATE = 0x0021;

		/// <summary>
		/// These are the PRF_ drawing-option bits passed in the lParam of WM_PRINT and
		/// WM_PRINTCLIENT.
		/// </summary>
		private const long PRF_CHECKVISIBLE = 0x00000001L;
		private const long PRF_NONCLIENT = 0x00000002L;
		private const long PRF_CLIENT = 0x00000004L;
		private const long PRF_ERASEBKGND = 0x00000008L;
		private const long PRF_CHILDREN = 0x00000010L;
		private const long PRF_OWNED = 0x00000020L;

        /// <summary>
        /// This is the thickness in pixels of the strip that OnLayout keeps free on the inner edge.
        /// It is also the thickness of the halftone bar drawn while dragging.
        /// </summary>
        private const int SPLITTER_SIZE = 4;
        /// <summary>
        /// This holds the parent-client X or Y of the mouse when a drag starts.
        /// UpdateBoundsFromSplitter measures the resize against it.
        /// </summary>
        private int beginSplitterDistance;
        private bool resizing;

        /// <summary>
        /// This is the hit area at the inner edge: a press there starts a resize, and hovering
        /// there shows a split cursor.
        /// </summary>
        private System.Drawing.Size gripSize = new Size(4,4);
             
        /// <summary>
        /// This is the edge the panel is attached to, starting at Bottom. It is kept apart from
        /// base.Dock, which this class never sets.
        /// </summary>
        private DockStyle autoHideDock;
        
        private bool active;
        /// <summary>
        /// This invisible child keeps the contents of tabs that are not shown parented to the panel
        /// without displaying them.
        /// </summary>
        private Control hiddenCtrl;

        private DockingManager dockManager;

        /// <summary>
        /// This is the splitter position last drawn, or -1 when no bar is on screen.
        /// </summary>
        private int lastSplitterDistance = -1;
        /// <summary>
        /// This is the current splitter position in parent-client coordinates during a drag.
        /// </summary>
        private int	splitterDistance = -1;
        private DockPresenterControl presenter;
        private AutoHideTab tab;
        private bool animate = true;
        private EventHandler activateHandler;

        public DockingManager DockManager {
            get { return this.dockManager;  }
            set { this.dockManager = value;  }
        }

        public DockPresenterControl Presenter {
            get { return this.presenter;  }
        }

        /// <summary>
        /// The panel starts with empty bounds. The presenter's tab strip is hidden because only one
        /// content is shown at a time, and its pinned state is off. These settings go between
        /// BeginInit and EndInit before the presenter is added.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AutoHidePanel()
            : base()
        {         
            this.hiddenCtrl = new Control();
            this.hiddenCtrl.Visible = false;

            this.Controls.Add(this.hiddenCtrl);

            this.autoHideDock = DockStyle.Bottom;
            this.Bounds = Rectangle.Empty;
            this.presenter = new DockPresenterControl();
            
            this.presenter.BeginInit();
            this.presenter.DockPresenterElement.TabStripVisible = false;
            this.presenter.DockPresenterElement.CaptionElement.SetPinnedStateSafe(false);

            this.Controls.Add(this.presenter);
            this.presenter.EndInit();

            this.BackColor = presenter.BackColor;

            this.SetStyle(ControlStyles.UserPaint |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
        }        

        public bool Animate {
            get { return this.animate; }
            set { this.animate = value; }
        }

        /// <summary>
        /// Turning the panel active activates the presenter. If the current tab's content is an
        /// IDockable with a DockingSite, it also calls Deactivate(true) on that site, cast to
        /// DockSite. Turning it off only deactivates the presenter.
        /// </summary>
        internal bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                this.active = value;

                if (this.active)
                {
                    this.presenter.Activate();

                    if (this.tab != null)
                    {
                        IDockable dockable = this.tab.Content as IDockable;
                        if (dockable != null && dockable.DockingSite != null)
                        {
                            ((DockSite) dockable.DockingSite).Deactivate(true);
                        }
                    }
                    
                }
                else
                {   
                    this.presenter.Deactivate();
                }
            }
        }

        /// <summary>
        /// A null value is ignored. Assigning the current tab again only re-initialises the
        /// presenter from its LayoutList. Otherwise the old content moves to the hidden holder, but
        /// only while this panel still parents it. The new content is added with Dock None so that
        /// OnLayout sets its bounds. For IDockable content, it becomes the LayoutList's active
        /// element, and its Text becomes the caption.
        /// </summary>
        public AutoHideTab Tab 
        {
            get 
            {
                return tab;
            }
            set 
            {
                if (value != null) 
                {
                    if (this.tab == value) {
                        this.presenter.DockPresenterElement.AutoHideInitialize(this.tab.LayoutList);
                        return;
                    }
                    
                    if (this.tab != null && tab.Content.Parent == this) 
                    {
                        this.hiddenCtrl.Controls.Add(this.tab.Content);
                    }
                    
                    this.tab = value;
                    
                    this.Controls.Add(this.tab.Content);
                    
                    this.tab.Content.Dock = DockStyle.None;
                    value.Content.Visible = true;

                    if (this.tab.Content is IDockable) 
                    {
                        this.tab.LayoutList.ActiveElement = (IDockable)this.tab.Content;
                        this.presenter.DockPresenterElement.AutoHideInitialize(this.tab.LayoutList);
                        this.presenter.DockPresenterElement.CaptionElement.Text = ((IDockable)this.tab.Content).Text;
                    }
                }
            }
        }

        internal bool IsResizing
        {
            get 
            { 
                return resizing; 
            }
        }

        /// <summary>
        /// This hides Control.Dock and only records the edge. Fill and None throw because the panel
        /// must attach to one side. Layout and painting read the value later.
        /// </summary>
        public new DockStyle Dock
        {
            get
            {
                return autoHideDock;
            }
            set
            {
                if (value == DockStyle.Fill || value == DockStyle.None)
                {
                    throw new Exception("Invalid DockStyle for AutoHidePanel");
                }
                
                autoHideDock = value;
            }
        }

      
        /// <summary>
        /// The splitter strip goes on the side facing away from the attached edge. For Bottom it is
        /// the top 4 pixels: a 200x300 client area gives the presenter (0,4,200,296). For Right it
        /// is the left 4 pixels. For Top and Left, only the height or width shrinks, leaving the
        /// strip at the bottom or right.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (this.tab != null) { 
                Rectangle bounds = this.ClientRectangle;

                if (this.autoHideDock == DockStyle.Bottom) {
                    bounds.Y += SPLITTER_SIZE;
                    bounds.Height -= SPLITTER_SIZE;
                }
                else if (this.autoHideDock == DockStyle.Right) {
                    bounds.X += SPLITTER_SIZE;
                    bounds.Width -= SPLITTER_SIZE;
                }
                else if (this.autoHideDock == DockStyle.Top) {
                    bounds.Height -= SPLITTER_SIZE;
                }
                else if (this.autoHideDock == DockStyle.Left) {
                    bounds.Width -= SPLITTER_SIZE;
                }

                this.presenter.Bounds = bounds;

                this.tab.Content.Visible = true;
                this.tab.Content.Bounds = presenter.DockPresenterElement.PresenterClientBounds;
            }

            base.OnLayout(levent);
        }

        /// <summary>
        /// The early return when FixedSplitters is set means DockManager must be assigned before
        /// mouse input. Only a left press inside the grip strip on the inner edge starts a drag.
        /// With Left docking and a Width of 250, e.X must be at least 246.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (dockManager.FixedSplitters)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                switch (Dock)
                {
                    case DockStyle.Left:
                        if ( !(e.X >= Width - this.gripSize.Width) )
                        {
                            return;
                        }
                        break;

                    case DockStyle.Right:
                        if( !(e.X <= this.gripSize.Width) )
                        {
                            return;
                        }
                        break;

                    case DockStyle.Top:

                        if( !(e.Y >= Height - this.gripSize.Height) )
                        {
                            return;
                        }
                        break;

                    case DockStyle.Bottom:
                        if( !(e.Y <= this.gripSize.Height) )
                        {
                            return;
                        }
                        break;
                }

                // The start point is taken in the parent's client coordinates, the same space that
                // CalcSplitRectangle uses for the bar, from the panel's Left and Top.
                if (Dock == DockStyle.Left || Dock == DockStyle.Right)
                {
                    this.beginSplitterDistance = this.Parent.PointToClient(Control.MousePosition).X;
                }
                else if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
                {
                    this.beginSplitterDistance = this.Parent.PointToClient(Control.MousePosition).Y;
                }

                // The current position starts equal to the start point. The first move therefore
                // compares against the press location.
                this.splitterDistance = this.beginSplitterDistance;
                this.resizing = true;
            }
        }

        internal Control.ControlCollection HiddenControls {
            get { return this.hiddenCtrl.Controls; }
        }

        /// <summary>
        /// FixedSplitters is read first here, so DockManager must be set.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (dockManager.FixedSplitters)
            {
                return;
            }
            
            // During a drag, the new position is rejected when the content would shrink below a
            // DockWindow's MinSize.
            if (e.Button == MouseButtons.Left && this.resizing)
            {
                int tempSplitterDistance = this.splitterDistance;

                if (Dock == DockStyle.Left || Dock == DockStyle.Right)
                {
                    Point currentMousePos = this.Parent.PointToClient(Control.MousePosition);
                    tempSplitterDistance = currentMousePos.X;
                }             
                else if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
                {
                    tempSplitterDistance = this.Parent.PointToClient(Control.MousePosition).Y;
                }

                int contentSize = this.Dock == DockStyle.Left || this.Dock == DockStyle.Right ? this.Tab.Content.Size.Width : this.Tab.Content.Size.Height;
                // Shrink is how far the content would get smaller: moving toward a Left or Top
                // edge lowers the coordinate, and moving toward Right or Bottom raises it. With
                // Bottom docking, a start at 400 and the mouse at 430 give shrink 30. With content
                // height 100 and MinSize 80, 70 < 80, so the bar stays at its previous position.
                int shrink = this.Dock == DockStyle.Left || this.Dock == DockStyle.Top ? this.beginSplitterDistance - tempSplitterDistance : tempSplitterDistance - this.beginSplitterDistance;
                if (shrink > 0 && this.tab.Content is DockWindow && ((DockWindow)tab.Content).MinSize > (contentSize - shrink))
                {
                    tempSplitterDistance = this.splitterDistance;
                }

                this.splitterDistance = tempSplitterDistance;

                this.DrawSplitBar();
            }

            // The split cursor is only set here, never cleared. Mouse up and mouse leave put the
            // arrow back.
            switch (Dock)
            {
                case DockStyle.Left:
                    if (e.X <= Width && e.X >= Width - this.gripSize.Width)
                    {
                        this.Cursor = Cursors.VSplit;
                    }
                    break;
                case DockStyle.Right:
                    if (e.X <= this.gripSize.Width && e.X >= 0)
                    {
                        this.Cursor = Cursors.VSplit;
                    }
                    break;
                case DockStyle.Top:

                    if (e.Y <= Height && e.Y >= Height - this.gripSize.Height)
                    {
                        this.Cursor = Cursors.HSplit;
                    }
                    break;
                case DockStyle.Bottom:
                    if (e.Y >= 0 && e.Y <= this.gripSize.Height)
                    {
                        this.Cursor = Cursors.HSplit;
                    }
                    break;
            }
        }

        /// <summary>
        /// Resizing is cleared before DrawSplitBar, so the call only redraws the old bar spot and
        /// resets lastSplitterDistance. New bounds apply only if a drag was active. Every mouse up
        /// still casts the content to DockWindow to store the panel size.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (dockManager.FixedSplitters)
            {
                return;
            }

            this.Cursor = Cursors.Arrow;

            bool wasResizing = this.resizing;
            this.resizing = false;
            this.DrawSplitBar();
            if (wasResizing)
            {
                this.UpdateBoundsFromSplitter();
            }

            if (this.tab != null) {
                ((DockWindow)tab.Content).AutoHideSize = this.Size;
            }
        }


        /// <summary>
        /// For WM_PRINT and WM_PRINTCLIENT, such as those AnimateWindow sends, the options are
        /// replaced so only the client area and children are drawn. WM_MOUSEACTIVATE with the mouse
        /// inside the content's Bounds, compared in parent-client coordinates, activates the panel
        /// and raises Activate. Every message still reaches base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
			if (m.Msg == WM_PRINT || m.Msg == WM_PRINTCLIENT)
			{
				m.LParam = (IntPtr)(PRF_CHILDREN | PRF_CLIENT);
			}
            else if (m.Msg == WM_MOUSEACTIVATE && tab != null)
            {
                if (this.tab.Content.Bounds.Contains(this.Parent.PointToClient(Control.MousePosition)))
                {
                    this.Active = true;
                    if (this.activateHandler != null)
                    {
                        this.activateHandler(this, new EventArgs());
                    }
                }
            }

            base.WndProc(ref m);
        }

        
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The synchronized accessors lock on the instance while changing the handler chain.
        /// </summary>
        internal event EventHandler Activate
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.activateHandler += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.activateHandler -= value; }
        }

        /// <summary>
        /// On an OS with a major version of 6 or higher, hiding uses a blend. Every other case
        /// slides. The int result is meant to be passed straight as AnimateWindow flags.
        /// </summary>
        internal virtual int GetAnimationFlags(bool showing) {
            if (!showing && Environment.OSVersion.Version.Major >= 6) { // blend on vista when hiding
                return (int)GetAnimationFlags(this.Dock, AnimationType.Blend, showing);
            }
            else {
                return (int)GetAnimationFlags(this.Dock, AnimationType.Slide, showing);
            }
        }

        /// <summary>
        /// Showing moves away from the attached edge, and hiding reverses that direction and adds
        /// AW_HIDE. Showing at Bottom with a slide gives AW_VER_NEGATIVE|AW_SLIDE, 0x40008. Hiding
        /// at Bottom with a blend gives AW_VER_POSITIVE|AW_BLEND|AW_HIDE, 0x90004. Edges other than
        /// the four sides get no direction bit, and an unlisted animation type starts from 0.
        /// </summary>
        internal virtual AnimateWindowFlags GetAnimationFlags(DockStyle hideStyle, AnimationType animationType, bool showing)
        {
            AnimateWindowFlags animationFlags = 0;

            switch (animationType)
            {
                case AnimationType.Slide:
                    animationFlags = AnimateWindowFlags.AW_SLIDE;
                    break;

                case AnimationType.ExpandCollapse:
                    animationFlags = AnimateWindowFlags.AW_CENTER;
                    break;

                case AnimationType.Blend:
                    animationFlags = AnimateWindowFlags.AW_BLEND;
                    break;
            }

            if (showing)
            {
                switch (hideStyle)
                {
                    case DockStyle.Left:
                        return (AnimateWindowFlags.AW_HOR_POSITIVE | animationFlags);
                    case DockStyle.Top:
                        return (AnimateWindowFlags.AW_VER_POSITIVE | animationFlags);
                    case DockStyle.Right:
                        return (AnimateWindowFlags.AW_HOR_NEGATIVE | animationFlags);
                    case DockStyle.Bottom:
                        return (AnimateWindowFlags.AW_VER_NEGATIVE | animationFlags);
                }

                return animationFlags;
            }

            // when hiding
            animationFlags |= AnimateWindowFlags.AW_HIDE;
            switch (hideStyle)
            {
                case DockStyle.Left:
                    return (AnimateWindowFlags.AW_HOR_NEGATIVE | animationFlags);
                case DockStyle.Top:
                    return (AnimateWindowFlags.AW_VER_NEGATIVE | animationFlags);
                case DockStyle.Right:
                    return (AnimateWindowFlags.AW_HOR_POSITIVE | animationFlags);
                case DockStyle.Bottom:
                    return (AnimateWindowFlags.AW_VER_POSITIVE | animationFlags);
            }
            return animationFlags;
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // 3d border
            if (Dock == DockStyle.Bottom)
            {
                g.DrawLine(SystemPens.ControlLightLight, 0, 1, this.ClientRectangle.Right, 1);
            }
            else if (Dock == DockStyle.Right)
            {
                g.DrawLine(SystemPens.ControlLightLight, 1, 0, 1, this.ClientRectangle.Bottom);
            }
            else if (Dock == DockStyle.Top)
            {
                g.DrawLine(SystemPens.ControlDark, 0, this.ClientRectangle.Height - 2, this.ClientRectangle.Right, this.ClientRectangle.Height - 2);
                g.DrawLine(SystemPens.ControlDarkDark, 0, this.ClientRectangle.Height - 1, this.ClientRectangle.Right, this.ClientRectangle.Height - 1);
            }
            else if (Dock == DockStyle.Left)
            {
                g.DrawLine(SystemPens.ControlDark, this.ClientRectangle.Width - 2, 0, this.ClientRectangle.Width - 2, this.ClientRectangle.Bottom);
                g.DrawLine(SystemPens.ControlDarkDark, this.ClientRectangle.Width - 1, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Bottom);
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// The order matters. The panel is raised above its siblings and the pin state is reset.
        /// The presenter goes behind the content, which shares its parent, so the content draws on
        /// top. Refresh paints at once after the panel is made visible.
        /// </summary>
        public void Show()
        {
            this.BringToFront();
            this.presenter.DockPresenterElement.CaptionElement.SetPinnedStateSafe(false);
            this.presenter.SendToBack();
    		this.Visible = true;
			this.Refresh();
        }

        /// <summary>
        /// Only visibility changes. The tab, bounds and presenter stay as they were.
        /// </summary>
        public void Hide()
        {
			this.Visible = false;
        }

        /// <summary>
        /// First the bar is drawn again at the last recorded spot, if any. While resizing, a bar is
        /// then drawn at the current spot, and that spot is remembered. Otherwise the record resets
        /// to -1, so the next drag starts without an old bar.
        /// </summary>
        private void DrawSplitBar()
        {
            if (lastSplitterDistance != -1)
            {
                TelerikPaintHelper.DrawHalftoneLine(this.Parent, this.CalcSplitRectangle(lastSplitterDistance));
            }

            if (resizing)
            {
                TelerikPaintHelper.DrawHalftoneLine(this.Parent, this.CalcSplitRectangle(splitterDistance));
                this.lastSplitterDistance = splitterDistance;
            }
            else
            {
                this.lastSplitterDistance = -1;
            }
        }

        /// <summary>
        /// For Left and Right docking, this gives a vertical bar SPLITTER_SIZE wide and the panel's
        /// height, at x = distance in parent coordinates. For Top and Bottom it gives a horizontal
        /// bar. Any other style returns Empty.
        /// </summary>
        private Rectangle CalcSplitRectangle(int splitterDistance)
        {
            if (Dock == DockStyle.Left || Dock == DockStyle.Right)
            {
                return new Rectangle(splitterDistance, this.Top, SPLITTER_SIZE, this.Height);
            }
            else if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
            {
                return new Rectangle(this.Left, splitterDistance, this.Width, SPLITTER_SIZE);
            }

            return Rectangle.Empty;
        }



        /// <summary>
        /// For Bottom and Right, the panel grows toward the parent's interior by begin minus
        /// current. For example, Top 300, Height 200, a start of 300 and an end of 250 give Top 250
        /// and Height 250. Left and Top keep their origin and grow the width or height by current
        /// minus begin.
        /// </summary>
        private void UpdateBoundsFromSplitter()
        {
            switch (Dock)
            {
                case DockStyle.Bottom:
                    this.Bounds = new Rectangle(this.Left, this.Top - (this.beginSplitterDistance - this.splitterDistance), this.Width, this.Height + (this.beginSplitterDistance - this.splitterDistance));
                    break;

                case DockStyle.Left:
                    this.Width += this.splitterDistance - this.beginSplitterDistance;
                    break;

                case DockStyle.Right:
                    this.Bounds = new Rectangle(this.Left - (this.beginSplitterDistance - this.splitterDistance), this.Top, this.Width + (this.beginSplitterDistance - this.splitterDistance), this.Height);
                    break;

                case DockStyle.Top:
                    this.Height += this.splitterDistance - this.beginSplitterDistance;
                    break;
            }
        }
    }
}
