/*
 * Hosts dockable windows in a binary tree of LayoutList nodes: leaves hold the windows shown
 * together as tabs, inner nodes hold a split orientation, and the layout engine in dockLayout
 * turns the tree into bounds. Most public dock actions (SetDock, Float, Show, Hide, Remove and the
 * document methods) first ask the docking manager through OnStateChanging, then change the tree
 * and the Controls collection between SuspendLayout and ResumeLayout, then report OnStateChanged.
 * Groups that hold documents are also kept in order in documentLinkedList, with rootDocumentNode
 * as the main group, which is kept even when it empties. Splitter drags run from OnMouseDown
 * through OnMouseMove to OnMouseUp, with the site registered as a message filter in between so
 * Escape can cancel, and the moved distance is applied to the preferred size of the split's left
 * child. Activation messages walk up to the owning window and deactivate the presenters of this
 * and every other site of the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Telerik.WinControls;
using Telerik.WinControls.Docking;
using Telerik.WinControls.Docking.Enumerations;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The site is kept out of the toolbox, and its designer is bound by an assembly-qualified type
    /// name string, which is resolved by name at design time, so the string must match the design
    /// assembly exactly.
    /// </summary>
    [ToolboxItem(false), Designer("Telerik.WinControls.Docking.Design.DockSiteDesigner, Telerik.WinControls.UI.Design, Version=2010.2.10.0914, Culture=neutral, PublicKeyToken=5bb2a467cbec794e")]
    public class DockSite : ContainerControl, IDockingSite, IMessageFilter, ITabbedDocument
    {        
        #region DockSite.Splitter

        /// <summary>
        /// Describes one draggable bar between the two children of a split node. Because this is a
        /// struct, currentSplitter holds a copy of a list entry, so the bounds that
        /// CalcSplitterMargin writes go into that copy and never back into the Splitters list.
        /// </summary>
        public struct Splitter
        {
                /// <summary>
                /// Hit area in client coordinates; OnMouseDown and OnMouseMove test the mouse
                /// location against it, and CalcSplitRectangle takes its span for the dragged bar.
                /// </summary>
                public Rectangle Rectangle;
                /// <summary>
                /// Orientation of the bar itself: a Vertical bar moves along X and shows the VSplit
                /// cursor, a Horizontal bar moves along Y and shows HSplit.
                /// </summary>
                public Orientation Orientation;
                /// <summary>
                /// Inner node whose Left and Right children the bar separates;
                /// UpdateBoundsFromSplitter changes the preferred size of its Left child only.
                /// </summary>
                public BinaryNode<LayoutList> SplitNode;
                /// <summary>
                /// How many pixels the bar may travel toward the left or top side from where the
                /// drag began; CalcSplitterMargin sets it to the adjacent leaf's extent minus the
                /// largest minimum size in that leaf.
                /// </summary>
                public int LeftBound;
                /// <summary>
                /// How many pixels the bar may travel toward the right or bottom side from the drag
                /// start, computed the same way from the leaf on that side.
                /// </summary>
                public int RightBound;
                /// <summary>
                /// LayoutList of the leaf that touches the bar on the left or top side, as found by
                /// CalcSplitterMargin.
                /// </summary>
                public LayoutList LeftAffected;
                /// <summary>
                /// LayoutList of the leaf that touches the bar on the right or bottom side.
                /// </summary>
                public LayoutList RightAffected;
        }

        #endregion        

        #region Fields

        /// <summary>
        /// Root of the layout tree. It starts as a leaf with an empty LayoutList; the first Attach
        /// puts a child into its Left slot, after which every window lives in a descendant leaf and
        /// the root itself holds no windows.
        /// </summary>
        private BinaryNode<LayoutList> rootNode;
        /// <summary>
        /// Tab groups that hold documents, in the order used by MoveToPreviousTabGroup and
        /// MoveToNextTabGroup. New groups are inserted right after the group they were split from,
        /// so the order follows creation next to a host rather than screen position.
        /// </summary>
        private LinkedList<BinaryNode<LayoutList>> documentLinkedList = new LinkedList<BinaryNode<LayoutList>>();
        /// <summary>
        /// Main document group. Detach and Remove keep this node in the tree even when it has no
        /// windows, so documents always have a place to land; it is null only when no document
        /// container exists.
        /// </summary>
        private BinaryNode<LayoutList> rootDocumentNode;
        /// <summary>
        /// Layout engine returned by LayoutEngine. Callers set its SplitNode to the subtree that
        /// changed before asking for a layout.
        /// </summary>
        private DockLayout dockLayout = new DockLayout();
        /// <summary>
        /// Docking manager of this site. Several members cast it to DockingManager without
        /// checking, so it must be assigned, and be of that type, before mouse handling, Float or
        /// Deactivate run.
        /// </summary>
        private IDockManager manager;
        /// <summary>
        /// Floating sites force every state set through SetController to Floating, and
        /// GetSiteComplexity inspects them differently.
        /// </summary>
        private DockingSiteType siteType = DockingSiteType.HostContainerSite;        
        /// <summary>
        /// Smallest size in pixels a pane may be dragged down to. MaxMin never returns less than
        /// this, so with the default 25 a 200-pixel pane can shrink by at most 175 pixels.
        /// </summary>
        private int minSize = 25;        
        /// <summary>
        /// Splitter hit areas of the current layout; this class only reads them and exposes the
        /// live list through Splitters.
        /// </summary>
        private List<Splitter> splitters = new List<Splitter>();
        /// <summary>
        /// Placeholder document used by TdiContainerVisible to create an empty document group; it
        /// is disposed when replaced and when the site is disposed.
        /// </summary>
        private DocumentPane dummyPane;

        #region Splitters Variables

        /// <summary>
        /// Unique keys for the SplitterMoving and SplitterMoved handlers stored in the control's
        /// Events list; only their identity matters.
        /// </summary>
        private static readonly object SplitterMovingEventKey;
        private static readonly object SplitterMovedEventKey;
        /// <summary>
        /// Mouse coordinate, X or Y by bar orientation, at the moment the drag began; the limits in
        /// OnMouseMove and the delta in UpdateBoundsFromSplitter are measured from it.
        /// </summary>
        private int beginSplitterDistance;
        /// <summary>
        /// Current accepted drag coordinate; -1 means no drag has measured a position yet.
        /// </summary>
        private int splitterDistance = -1;
        /// <summary>
        /// Position where the halftone bar was last drawn, or -1 when none has been drawn.
        /// </summary>
        private int lastSplitterDistance = -1;
        /// <summary>
        /// True from a mouse down on a splitter until mouse up, Escape, or a handler cancelling
        /// SplitterMoving.
        /// </summary>
        private bool resizing;
        /// <summary>
        /// Copy of the splitter under the mouse at drag start, with its bounds filled in by
        /// CalcSplitterMargin.
        /// </summary>
        private Splitter currentSplitter;

        #endregion                

        #endregion

        #region Hashtable

        /// <summary>
        /// General string-keyed store for callers within the assembly; it is cleared when the site
        /// is disposed.
        /// </summary>
        private Dictionary<string, object> dict = new Dictionary<string, object>();

        internal Dictionary<string, object> Hashtable
        {
            get
            {
                return this.dict;
            }
        }

        #endregion

        #region Layout Events

        /// <summary>
        /// Backing delegate for PostLayout; the add and remove accessors are synchronized so they
        /// lock on the instance while combining delegates.
        /// </summary>
        private EventHandler layoutHandler;
        public event EventHandler PostLayout
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.layoutHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.layoutHandler -= value;
            }
        }

        #endregion

        #region Constructor / Destructors        
        
        /// <summary>
        /// Creates the event keys once for the type, so every site instance shares the same key
        /// objects.
        /// </summary>
        static DockSite()
        {
            SplitterMovingEventKey = new object();
            SplitterMovedEventKey = new object();           
        }

        public DockSite() : this(DockingSiteType.HostContainerSite)
        {
        }

        /// <summary>
        /// Turns on user painting with double buffering, stores the site type, and creates a root
        /// leaf with an empty LayoutList so that tree searches always start from a non-null root.
        /// </summary>
        public DockSite(DockingSiteType siteType)
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor 
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );

            this.siteType = siteType;
            this.DoubleBuffered = true;
            this.rootNode = new BinaryNode<LayoutList>();
            rootNode.Value = new LayoutList();
        }

        /// <summary>
        /// Changes the site type after construction; this affects later SetController calls and
        /// GetSiteComplexity, not states already assigned.
        /// </summary>
        internal void InitSiteType(DockingSiteType siteType)
        {
            this.siteType = siteType;
        }

        #endregion        

        #region Splitters

        /// <summary>
        /// Returns the live list, so changes made through it are seen by the next hit test.
        /// </summary>
        public List<Splitter> Splitters
        {
            get
            {
                return this.splitters;
            }
        }

        /// <summary>
        /// Applies a finished drag to the tree. The delta is the start coordinate minus the end
        /// coordinate: with a vertical bar started at X 300 and released at X 250 the delta is 50,
        /// so the left child's preferred width drops by 50; a horizontal bar changes the height
        /// instead. The layout engine is then pointed at that child and a layout is run.
        /// </summary>
        private void UpdateBoundsFromSplitter()
        {
            // Nothing to apply when no position was measured or the bar ended where it started.
            if (this.splitterDistance == -1 || this.beginSplitterDistance == this.splitterDistance)
            {
                return;
            }

            if (this.currentSplitter.Orientation == Orientation.Horizontal)
            {
                currentSplitter.SplitNode.Left.Value.PreferredDockSize = new Size(
                    currentSplitter.SplitNode.Left.Value.PreferredDockSize.Width,
                    currentSplitter.SplitNode.Left.Value.PreferredDockSize.Height -
                    (this.beginSplitterDistance - this.splitterDistance));
            }
            else
            {
                currentSplitter.SplitNode.Left.Value.PreferredDockSize = new Size(
                    currentSplitter.SplitNode.Left.Value.PreferredDockSize.Width - 
                    (this.beginSplitterDistance - this.splitterDistance),
                    currentSplitter.SplitNode.Left.Value.PreferredDockSize.Height);
            }

            // The layout engine receives the left child as the changed subtree before the layout
            // pass.
            this.dockLayout.SplitNode = currentSplitter.SplitNode.Left;
            this.PerformLayout();
        }

        /// <summary>
        /// Raises PostLayout with this site as sender when any handler is attached.
        /// </summary>
        internal void OnPostLayout(EventArgs e)
        {
            if (layoutHandler != null)
            {
                this.layoutHandler(this, e);
            }
        }

        /// <summary>
        /// Builds the 4-pixel bar for a drag coordinate: a vertical bar keeps the splitter's Top
        /// and Height and moves in X, a horizontal bar keeps Left and Width and moves in Y. For
        /// example distance 250 on a vertical splitter at Top 0, Height 400 gives (250, 0, 4, 400).
        /// </summary>
        private Rectangle CalcSplitRectangle(int splitterDistance)
        {
            if (this.currentSplitter.Orientation == Orientation.Vertical)
            {
                return new Rectangle(splitterDistance,
                    this.currentSplitter.Rectangle.Top, 4, this.currentSplitter.Rectangle.Height);
            }

            return new Rectangle(this.currentSplitter.Rectangle.Left,
                splitterDistance, this.currentSplitter.Rectangle.Width, 4);
        }

        /// <summary>
        /// Fills in how far the bar may travel on each side. From the Left child it walks down the
        /// Right chain while nodes split the same way as the start node, which reaches the pane
        /// that actually touches the bar; the Right side walks down the Left chain in the same way.
        /// </summary>
        private void CalcSplitterMargin(ref Splitter splitter)
        {
            BinaryNode<LayoutList> startNode = splitter.SplitNode;
            BinaryNode<LayoutList> leftNode = startNode.Left;

            // A nested split in the same orientation puts its right-most part against the bar, so
            // only that part limits the drag; a split in the other orientation spans the whole
            // edge and stops the walk.
            while (!leftNode.IsLeaf && leftNode.Value.Orientation == startNode.Value.Orientation)
            {
                leftNode = leftNode.Right;
            }

            if (startNode.Value.Orientation == Orientation.Horizontal)
            {             
                // A Horizontal node places its children side by side, so width limits the drag.
                // For a 200-pixel wide pane whose largest minimum is 25, LeftBound becomes 175.
                splitter.LeftBound = leftNode.Value.Bounds.Width - MaxMin(leftNode);
            }
            else
            {                
                splitter.LeftBound = leftNode.Value.Bounds.Height - MaxMin(leftNode);
            }

            splitter.LeftAffected = leftNode.Value;

            // Mirror of the walk above for the right or bottom side of the bar.
            BinaryNode<LayoutList> rightNode = startNode.Right;

            while (!rightNode.IsLeaf && rightNode.Value.Orientation == startNode.Value.Orientation)
            {
                rightNode = rightNode.Left;
            }

            if (startNode.Value.Orientation == Orientation.Horizontal)
            {                
                splitter.RightBound = rightNode.Value.Bounds.Width - MaxMin(rightNode);
            }
            else
            {                
                splitter.RightBound = rightNode.Value.Bounds.Height - MaxMin(rightNode);
            }

            splitter.RightAffected = rightNode.Value;
        }
        
        /// <summary>
        /// Returns the largest MinSize among the tool window layout controllers in the subtree,
        /// never less than minSize. A null node yields minSize; for leaves holding controllers with
        /// MinSize 20 and 60 and minSize 25, the result is 60. Inner nodes return the larger of
        /// their two children.
        /// </summary>
        private int MaxMin(BinaryNode<LayoutList> node)
        {
            if (node == null)
            {
                return this.minSize;
            }

            int maxMin = this.minSize;

            if (node.IsLeaf)
            {
                for (int i = 0; i < node.Value.Count; i++)
                {
                    IToolWindowLayoutController layoutController = node.Value[i] as IToolWindowLayoutController;

                    if (maxMin < layoutController.MinSize)
                    {
                        maxMin = layoutController.MinSize;
                    }
                }
                return maxMin;
            }

            int left = this.MaxMin(node.Left);
            int right = this.MaxMin(node.Right);

            return left > right ? left : right;
        }

        /// <summary>
        /// Each call repeats the halftone draw at the last recorded position before drawing at the
        /// new one, so every bar drawn is drawn a second time when the position changes or the drag
        /// ends. While resizing the current distance is drawn and recorded; otherwise the record is
        /// reset to -1. Callers clear resizing first when they end a drag.
        /// </summary>
        private void DrawSplitBar()
        {
            if (lastSplitterDistance != -1)
            {
                TelerikPaintHelper.DrawHalftoneLine(this, this.CalcSplitRectangle(lastSplitterDistance));
            }

            if (resizing)
            {
                TelerikPaintHelper.DrawHalftoneLine(this, this.CalcSplitRectangle(splitterDistance));
                lastSplitterDistance = splitterDistance;
            }
            else
            {
                lastSplitterDistance = -1;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised on every mouse move during a drag; a handler that sets Cancel ends the drag
        /// without changing the layout.
        /// </summary>
        [Description("Occurs when any of the splitters is moving.")]
        [Category("Action")]
        [Browsable(true)]
        public event SplitterCancelEventHandler SplitterMoving
        {
            add
            {
                base.Events.AddHandler(DockSite.SplitterMovingEventKey, value);
            }
            remove
            {
                base.Events.RemoveHandler(DockSite.SplitterMovingEventKey, value);
            }
        }

        /// <summary>
        /// Raised once on mouse up when a drag ends normally, before the new size is applied.
        /// </summary>
        [Category("Action"), Browsable(true), Description("Occurs when any of the splitters is moved.")]
        public event SplitterEventHandler SplitterMoved
        {
            add
            {
                base.Events.AddHandler(DockSite.SplitterMovedEventKey, value);
            }
            remove
            {
                base.Events.RemoveHandler(DockSite.SplitterMovedEventKey, value);
            }
        }

        /// <summary>
        /// Looks up the handler by key in the Events list and calls it if one is attached.
        /// </summary>
        protected void OnSplitterMoved(SplitterEventArgs e)
        {
            SplitterEventHandler handler = (SplitterEventHandler) base.Events[SplitterMovedEventKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raised from OnMouseMove; the caller checks Cancel on the same argument object
        /// afterwards.
        /// </summary>
        protected void OnSplitterMoving(SplitterCancelEventArgs e)
        {
            SplitterCancelEventHandler handler = (SplitterCancelEventHandler) base.Events[SplitterMovingEventKey];
            
            if (handler != null)
            {
                handler(this, e);
            }
        }        

        #endregion
        
        #region Overrides        

        /// <summary>
        /// Forwards to the base size; it only hides the property from designer code serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        /// <summary>
        /// Starts a drag on a left click over a splitter, unless the manager has FixedSplitters
        /// set. The first splitter whose rectangle contains the point is copied into
        /// currentSplitter, and the site adds itself as a message filter so Escape can end the
        /// drag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                if (((DockingManager)this.manager).FixedSplitters)
                {
                    return;
                }

                for (int i = 0; i < splitters.Count; i++)
                {
                    Rectangle rect = splitters[i].Rectangle;

                    if (rect.Contains(e.Location))
                    {
                        this.resizing = true;
                        this.currentSplitter = splitters[i];
                        break;
                    }
                }

                // Which coordinate is tracked depends on the cursor that OnMouseMove set while
                // hovering, not on the splitter's own Orientation field.
                if (Cursor == Cursors.VSplit)
                {
                    this.beginSplitterDistance = e.X;
                    this.splitterDistance = e.X;
                    // The ref argument fills the bounds into the currentSplitter field itself.
                    this.CalcSplitterMargin(ref currentSplitter);
                }
                else if (this.Cursor == Cursors.HSplit)
                {
                    this.beginSplitterDistance = e.Y;
                    this.splitterDistance = e.Y;
                    this.CalcSplitterMargin(ref currentSplitter);
                }

                if (this.resizing)
                {
                    Application.AddMessageFilter(this);
                }
            }
        }

        /// <summary>
        /// Clears the shared dictionary and disposes the placeholder document before the base class
        /// disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            dict.Clear();

            if (this.dummyPane != null)
            {
                this.dummyPane.Dispose();
                this.dummyPane = null;
            }            

            base.Dispose(disposing);
        }

        /// <summary>
        /// Walks a subtree and collects, along the leaf's orientation axis, the smallest
        /// MinimumSize and largest MaximumSize of controls that set either limit. The returned
        /// rectangle is the DisplayRectangle of the last visible such control in a leaf. The
        /// sentinels int.MaxValue and 0 mean no limit was found.
        /// </summary>
        private Rectangle GetMinMaxBounds(BinaryNode<LayoutList> tabZone, out int min, out int max)
        {
            min = int.MaxValue;
            max = 0;

            Rectangle maxBounds = Rectangle.Empty;

            if (tabZone.IsLeaf)
            {
                for (int i = 0; i < tabZone.Value.Count; i++)
                {
                    Control control = tabZone.Value[i] as Control;

                    // A control with neither limit is skipped entirely, so it adds neither bounds
                    // nor limits.
                    if (control.MinimumSize == Size.Empty && control.MaximumSize == Size.Empty)
                    {
                        continue;
                    }

                    if (control.Visible)
                    {
                        maxBounds = control.DisplayRectangle;
                    }

                    // Horizontal lists limit widths; any other orientation limits heights.
                    int value = (tabZone.Value.Orientation == Orientation.Horizontal ? control.MinimumSize.Width : control.MinimumSize.Height);

                    if (value < min)
                    {
                        min = value;
                    }

                    value = (tabZone.Value.Orientation == Orientation.Horizontal ? control.MaximumSize.Width : control.MaximumSize.Height);

                    if (value > max)
                    {
                        max = value;
                    }
                }
                return maxBounds;
            }

            maxBounds = this.GetMinMaxBounds(tabZone.Left, out min, out max);

            int rightMin = int.MaxValue;
            int rightMax = 0;
            Rectangle rightBounds = this.GetMinMaxBounds(tabZone.Right, out rightMin, out rightMax);

            // When both sides have bounds the limits are merged and the rectangle takes the
            // smaller Left and Top and the larger Width and Height. Left (0,0,200,300) and right
            // (210,0,150,300) give (0,0,200,300).
            if (maxBounds != Rectangle.Empty && rightBounds != Rectangle.Empty)
            {
                if (rightMin < min)
                {
                    min = rightMin;
                }

                if (rightMax > max)
                {
                    max = rightMax;
                }
                return new Rectangle(Math.Min(maxBounds.Left, rightBounds.Left), Math.Min(maxBounds.Top, rightBounds.Top), 
                    Math.Max(maxBounds.Width, rightBounds.Width), Math.Max(maxBounds.Height, rightBounds.Height));
            }

            // Only the right side had bounds, so its limits and rectangle replace the left side's.
            if (rightBounds != Rectangle.Empty)
            {
                min = rightMin;
                max = rightMax;
                return rightBounds;
            }

            // Otherwise the left result stands with the left limits, and the right side's limits
            // are dropped.
            return maxBounds;
        }

        /// <summary>
        /// Tells whether the mouse distance from the subtree's edge stays inside the collected
        /// limits, returning true when no limit was found. The axis comes from the parent's
        /// orientation, so tabZone must have a parent. With rect Left 100, Right 300 and e.X 250
        /// the distance is 150, which passes limits of 100 to 200.
        /// </summary>
        private bool CheckMinMaxSize(BinaryNode<LayoutList> tabZone, MouseEventArgs e)
        {
            int min;
            int max;

            Rectangle rect = this.GetMinMaxBounds(tabZone, out min, out max);

            if (min == int.MaxValue && max == 0)
            {
                return true;
            }

            int distance = 0;

            if (tabZone.Parent.Value.Orientation == Orientation.Horizontal)
            {
                // Left of the rectangle the distance is measured from the right edge; otherwise
                // from the left edge.
                distance = ((e.X < rect.Left) ? (rect.Right - e.X) : (e.X - rect.Left));
            }
            else
            {
                distance = ((e.Y < rect.Top) ? (rect.Bottom - e.Y) : (e.Y - rect.Top));
            }

            // Both limits were found, so the distance must lie within them inclusively.
            if (min != int.MaxValue && max != 0)
            {
                if (distance >= min && distance <= max)
                {
                    return true;
                }

            }
            else if (min != int.MaxValue)
            {
                if (distance >= min)
                {
                    return true;
                }
            }
            else if (((max != 0) && (distance <= max)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// During a drag the new coordinate is accepted only inside the open interval from start
        /// minus LeftBound to start plus RightBound; with start 300, LeftBound 175 and RightBound
        /// 120 that is 126 to 419. Positions outside keep the last accepted value. Without a drag
        /// the cursor reflects the splitter under the mouse.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.Button == MouseButtons.Left && resizing)
            {
                if (this.currentSplitter.Orientation == Orientation.Vertical)
                {
                    if (e.X > (beginSplitterDistance - currentSplitter.LeftBound) &&
                        e.X < (currentSplitter.RightBound + beginSplitterDistance))
                    {
                        this.splitterDistance = e.X;
                    }

                }
                else
                {
                    if (e.Y > (this.beginSplitterDistance - currentSplitter.LeftBound) &&
                        e.Y < (currentSplitter.RightBound + beginSplitterDistance))
                    {
                        this.splitterDistance = e.Y;
                    }
                }

                // The arguments carry the raw mouse position and the splitter's top-left corner,
                // not the clamped distance.
                SplitterCancelEventArgs se = new SplitterCancelEventArgs(e.X, e.Y, currentSplitter.Rectangle.Left, currentSplitter.Rectangle.Top);
                this.OnSplitterMoving(se);

                // resizing is cleared before DrawSplitBar, so the call only repeats the last bar
                // and draws no new one; the filter is removed and nothing is applied to the tree.
                if (se.Cancel)
                {
                    this.resizing = false;
                    this.DrawSplitBar();
                    this.Cursor = Cursors.Arrow;
                    Application.RemoveMessageFilter(this);
                }
                else
                {
                    this.DrawSplitBar();
                }
            }

            // Also runs right after a cancelled drag in the same call, which restores the hover
            // cursor at once.
            if (!this.resizing)
            {
                if (((DockingManager)this.manager).FixedSplitters)
                {
                    return;
                }

                // The first splitter containing the point decides the cursor; no match falls
                // through to the arrow.
                for (int i = 0; i < splitters.Count; i++)
                {
                    Rectangle rect = splitters[i].Rectangle;

                    if (rect.Contains(e.Location))
                    {
                        if (splitters[i].Orientation == Orientation.Vertical)
                        {
                            this.Cursor = Cursors.VSplit;
                            return;
                        }

                        this.Cursor = Cursors.HSplit;
                        return;
                    }
                }
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Ends a drag: the final point is taken from the current screen mouse position converted
        /// to client coordinates, SplitterMoved is raised, and then the filter is removed, resizing
        /// cleared, the bar redrawn and the delta applied, in that order, so the drawing and the
        /// layout see the finished state.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (this.resizing)
            {
                Point p = this.PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y));
                this.OnSplitterMoved(new SplitterEventArgs(p.X, p.Y, currentSplitter.Rectangle.X, currentSplitter.Rectangle.Y));

                Application.RemoveMessageFilter(this);
                resizing = false;
                this.DrawSplitBar();
                this.UpdateBoundsFromSplitter();
            }
        }

        /// <summary>
        /// The split cursor is kept while a drag is in progress even if the mouse leaves the
        /// control.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (!this.resizing)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
        }

        /// <summary>
        /// WinForms layout of this container goes through the docking layout engine instead of the
        /// default one.
        /// </summary>
        public override LayoutEngine LayoutEngine
        {
            get
            {
                return this.dockLayout;
            }
        }

        /// <summary>
        /// While disposing, messages are dropped without reaching the base handler. For the one
        /// checked message, the control under the screen mouse position is activated before the
        /// base handler processes it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (this.Disposing)
            {
                return;
            }

            if (m.Msg == 0x21)
            {
                this.WmProccessActivate(TelerikHelper.ControlAtPoint(Control.MousePosition));
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Finds the window that owns the clicked control by climbing parents to the first
        /// IDockable; if the control itself is a presenter that presenter is used. A found window's
        /// tree node supplies its presenter instead. Every other presenter here and in the other
        /// sites is deactivated, and the target is activated if it is not already.
        /// </summary>
        protected virtual void WmProccessActivate(Control control)
        {
            Control tempControl = control;
            IDockable dockable = control as IDockable;
            ILayoutPresenter activePresenter = control as ILayoutPresenter;

            while (tempControl != null)
            {
                if (tempControl is IDockable)
                {
                    dockable = tempControl as IDockable;
                    break;
                }

                tempControl = tempControl.Parent;
            }

            // A click on something that is neither inside a window nor a presenter changes no
            // activation.
            if (dockable == null && activePresenter == null)
            {
                return;
            }

            if (dockable != null)
            {
                BinaryNode<LayoutList> layout = this.FindDockable(dockable, this.rootNode);

                if (layout != null)
                {
                    activePresenter = layout.Value.LayoutPresenter;
                }
            }

            this.Deactivate(activePresenter, true);

            if (activePresenter != null && !activePresenter.IsActive)
            {
                activePresenter.Activate();
            }
        }

        /// <summary>
        /// Deactivates every presenter child except activePresenter; a null activePresenter
        /// deactivates them all. Other sites are called with false so they do not call back across
        /// the sites again, and every entry of DockingSites must be a DockSite for the cast.
        /// </summary>
        internal virtual void Deactivate(ILayoutPresenter activePresenter, bool deactivateOtherSites)
        {
            bool deactivateAll = false;

            if (activePresenter == null)
            {
                deactivateAll = true;
            }

            for (int i = 0; i < this.Controls.Count; i++)
            {
                ILayoutPresenter presenter = this.Controls[i] as ILayoutPresenter;

                if (presenter != null)
                {
                    if (deactivateAll || (presenter != activePresenter))
                    {
                        presenter.Deactivate();
                    }
                }
            }

            if (deactivateOtherSites)
            {
                for (int i = 0; i < this.DockingManager.DockingSites.Count; i++)
                {
                    DockSite site = (DockSite)this.DockingManager.DockingSites[i];

                    if (site != null && site != this)
                    {
                        site.Deactivate(false);
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates every presenter child of this site, and optionally of the other sites, but
        /// does nothing while the manager's drag manager reports a drag.
        /// </summary>
        internal virtual void Deactivate(bool deactivateOtherSites)
        {
            if (this.DockingManager.DragManager.Dragging)
            {
                return;
            }

            for (int i = 0; i < this.Controls.Count; i++)
            {
                ILayoutPresenter presenter = this.Controls[i] as ILayoutPresenter;

                if (presenter != null)
                {
                    presenter.Deactivate();
                }
            }

            if (deactivateOtherSites)
            {
                for (int i = 0; i < this.DockingManager.DockingSites.Count; i++)
                {
                    DockSite site = (DockSite)this.DockingManager.DockingSites[i];

                    if (site != null && site != this)
                    {
                        site.Deactivate(false);
                    }
                }
            }
        }

        #endregion

        #region Docking Helper Functions

        /// <summary>
        /// Gates a dock request: the host must be a valid target, a document may only join a host
        /// group that is a TabbedDocument group, and a DockingManager may veto the change. A false
        /// return leaves the tree untouched.
        /// </summary>
        private bool EnsureDocked(IDockable window, IDockable host, DockPosition dockPosition)
        {            
            if (!this.ValidHost(window, host, dockPosition))
            {
                return false;
            }

            if (window.DockType == DockType.Document && host != null)
            {
                BinaryNode<LayoutList> hostNode = this.FindDockable(host, this.rootNode);

                if (hostNode != null && hostNode.Value.DockState != DockState.TabbedDocument)
                {
                    return false;
                }
            }

            if (this.manager is DockingManager)
            {
                // Arguments are the requested state, then the current state, then the window.
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.Docked, window.DockState, window)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Docks at the root. The first document creates the main document group by attaching at
        /// the root and registering it as the first entry of the group list; later documents become
        /// tabs in that group. Tool windows cannot fill the root, so Fill is turned into Left and
        /// stored on the window.
        /// </summary>
        private void DockToRootNode(IDockable window, DockPosition dockPosition)
        {
            if (window.DockType == DockType.Document)
            {
                if (this.rootDocumentNode == null)
                {
                    this.rootDocumentNode = this.Attach(window, rootNode);
                    this.rootDocumentNode.Value.DockState = DockState.TabbedDocument;
                    this.documentLinkedList.AddFirst(this.rootDocumentNode);
                }
                else
                {
                    Control control = window as Control;

                    if (control != null && !this.Contains(control))
                    {
                        this.Controls.Add(control);
                    }

                    this.rootDocumentNode.Value.Add(window);
                    this.rootDocumentNode.Value.ActiveElement = window;
                }

                // Attach marks the new leaf's list Docked, and the window then gets the
                // TabbedDocument state.
                this.SetController(window, DockState.TabbedDocument);
            }
            else
            {
                if (dockPosition == DockPosition.Fill) 
                {
                    dockPosition = DockPosition.Left;
                    window.DockPosition = dockPosition;
                }

                BinaryNode<LayoutList> windowNode = this.Attach(window, this.rootNode);

                if (windowNode != null)
                {
                    // HidePosition remembers the side the group was docked to.
                    windowNode.Value.HidePosition = dockPosition;
                }                
            }
        }

        /// <summary>
        /// Docks next to or into a host window found in this tree. Fill adds the window as a tab of
        /// the host group; any other side splits the host leaf with Attach. A split from a document
        /// group is itself a document group, inserted right after the host in the group list. A
        /// missing host is reported through the Error event instead of being thrown.
        /// </summary>
        private void DockToHostNode(IDockable window, IDockable host, DockPosition dockPosition)
        {
            BinaryNode<LayoutList> hostNode = this.FindDockable(host, this.rootNode);

            if (hostNode != null)
            {
                if (hostNode.Value.DockState == DockState.TabbedDocument)
                {
                    this.SetController(window, DockState.TabbedDocument);
                }

                if (window.DockPosition == DockPosition.Fill)
                {
                    Control control = window as Control;

                    if (control != null && !this.Contains(control))
                    {
                        this.Controls.Add(control);
                    }

                    hostNode.Value.Add(window);
                    hostNode.Value.ActiveElement = window;
                }
                else
                {
                    BinaryNode<LayoutList> windowNode = this.Attach(window, hostNode);

                    if (windowNode != null)
                    {
                        // The new leaf takes its HidePosition from the host group rather than from
                        // dockPosition.
                        windowNode.Value.HidePosition = hostNode.Value.HidePosition;

                        if (hostNode.Value.DockState == DockState.TabbedDocument)
                        {
                            windowNode.Value.DockState = DockState.TabbedDocument;
                            LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(hostNode);

                            if (linkNode != null)
                            {
                                this.documentLinkedList.AddAfter(linkNode, windowNode);
                            }
                        }
                    }
                }

                // Docking into a document group may make it the new main group if the old main
                // group is empty.
                this.ResetRootDocumentNode(hostNode);
                
            }
            else
            {
                this.OnError(new ErrorEventArgs(new Exception("Host IDockable window not found.")));
            }
        }

        /// <summary>
        /// When the host is a registered document group and the current main group has no windows,
        /// the empty main group is dropped from the list, its presenter removed and disposed, and
        /// it is detached from the tree; the host becomes the main group. This keeps exactly one
        /// empty document group from lingering.
        /// </summary>
        private void ResetRootDocumentNode(BinaryNode<LayoutList> hostNode)
        {
            if (hostNode.Value.DockState == DockState.TabbedDocument &&
               this.documentLinkedList.Find(hostNode) != null)
            {
                if (this.rootDocumentNode != null && rootDocumentNode.Value.Count == 0)
                {
                    this.documentLinkedList.Remove(rootDocumentNode);

                    if (rootDocumentNode.Value.LayoutPresenter != null)
                    {
                        this.Controls.Remove((Control)rootDocumentNode.Value.LayoutPresenter);
                        ((Control)rootDocumentNode.Value.LayoutPresenter).Dispose();
                        rootDocumentNode.Value.LayoutPresenter = null;
                    }

                    this.rootDocumentNode.Dettach();
                    this.rootDocumentNode = hostNode;                    
                }
            }
        }

        /// <summary>
        /// Moves a window into the main document group as a TabbedDocument tab. It is added to the
        /// main group before being detached from its old node, so the old group picks a sibling to
        /// activate and is removed if emptied, while the control itself stays in Controls.
        /// </summary>
        private void MoveToRootTabGroup(IDockable window)
        {
            BinaryNode<LayoutList> node = this.FindDockable(window, rootNode);

            if (node != null && node != this.rootDocumentNode)
            {
                window.DockPosition = DockPosition.Right;
                this.SetController(window, DockState.TabbedDocument);
                rootDocumentNode.Value.Add(window);
                rootDocumentNode.Value.ActiveElement = window;
                this.Detach(node, window, false);
            }
        }

        /// <summary>
        /// Main document group, or null when the site has no document container.
        /// </summary>
        internal BinaryNode<LayoutList> RootDocumentNode
        {
            get
            {
                return this.rootDocumentNode;
            }
        }

        /// <summary>
        /// Counts windows in the node's group that are Docked or TabbedDocument; hidden,
        /// auto-hidden and floating windows are not counted.
        /// </summary>
        internal int VisibleCount(BinaryNode<LayoutList> node)
        {
            int count = 0;
            for (int i = 0; i < node.Value.Count; i++)
            {
                if ((node.Value[i].DockState == DockState.Docked) ||
                    (node.Value[i].DockState == DockState.TabbedDocument))
                {
                    ++count;
                }
            }

            return count;
        }

        /// <summary>
        /// Builds the commands available for a tab's context menu. For a window in a group with
        /// three visible tabs, which is the middle of three groups, with four documents in the
        /// site, the result is Close, both new-group commands, move previous and next,
        /// CloseAllButThis and CloseAllDocuments. A null window only gets CloseAllDocuments, and
        /// only when there are two or more documents.
        /// </summary>
        internal TabbedDocumentContextCommandTypes GetTabbedDocumentContext(IDockable window)
        {
            TabbedDocumentContextCommandTypes type = TabbedDocumentContextCommandTypes.None;
            if (window != null)
            {
                type |= TabbedDocumentContextCommandTypes.Close;                
                BinaryNode<LayoutList> node = this.FindDockable(window, this.rootNode);

                if (node != null)
                {
                    if (VisibleCount(node) > 1)
                    {
                        type |= TabbedDocumentContextCommandTypes.NewHorizontalTabGroup | TabbedDocumentContextCommandTypes.NewVerticalTabGroup;
                    }

                    LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

                    if (linkNode != null && linkNode.Previous != null)
                    {
                        type |= TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup;
                    }

                    if (linkNode != null && linkNode.Next != null)
                    {
                        type |= TabbedDocumentContextCommandTypes.MoveToNextTabGroup;
                    }
                }

                if (window.DockType == DockType.ToolWindow)
                {
                    type |= TabbedDocumentContextCommandTypes.ToolWindowCommands;
                }
            }

            // Documents counts tool windows in tabbed state as well as documents.
            if (this.Documents.Count > 1)
            {
                if (window != null)
                {
                    type |= TabbedDocumentContextCommandTypes.CloseAllButThis;
                }

                type |= TabbedDocumentContextCommandTypes.CloseAllDocuments;
            }

            return type;
        }
        /// <summary>
        /// Removes a window from a tree node. A sibling is activated first, while the window is
        /// still in the group. With removeWindow the control is hidden and unparented. An emptied
        /// node that is neither the root nor the main document group loses its presenter, its entry
        /// in the group list and its place in the tree. A null node does nothing.
        /// </summary>
        private void Detach(BinaryNode<LayoutList> node, IDockable window, bool removeWindow)
        {
            if (node != null)
            {
                this.ActivateSibling(window, node);
                node.Value.Remove(window);

                Control control = window as Control;

                if (removeWindow && control != null)
                {
                    control.Visible = false;
                    control.Parent = null;
                }

                if (node.Parent != null && node.Value.Count == 0 && (node != this.rootDocumentNode))
                {
                    if (node.Value.LayoutPresenter != null)
                    {
                        this.Controls.Remove((Control)node.Value.LayoutPresenter);
                        ((Control)node.Value.LayoutPresenter).Dispose();
                        node.Value.LayoutPresenter = null;
                    }

                    LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

                    if (linkNode != null)
                    {
                        this.documentLinkedList.Remove(linkNode);
                    }

                    node.Dettach();
                }
            }
        }

        /// <summary>
        /// A node is laid out when it is the main document group or holds at least one Docked,
        /// Floating or TabbedDocument window; a group of only hidden or auto-hidden windows is not.
        /// </summary>
        private bool IsBuildNode(BinaryNode<LayoutList> node)
        {
            if (node == this.rootDocumentNode)
            {
                return true;
            }

            for (int i = 0; i < node.Value.Count; i++)
            {
                if (node.Value[i].DockState == DockState.Docked)
                {
                    return true;
                }

                if (node.Value[i].DockState == DockState.Floating)
                {
                    return true;
                }

                if (node.Value[i].DockState == DockState.TabbedDocument)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When the active window leaves, the nearest visible window after it becomes active,
        /// otherwise the nearest one before it, otherwise the window itself. For [A Docked, B
        /// Hidden, C Docked], leaving A selects C, and leaving C selects A. A group of one is left
        /// unchanged.
        /// </summary>
        private void ActivateSibling(IDockable active, BinaryNode<LayoutList> node)
        {
            if (node.Value.Count == 1)
            {
                return;
            }

            if (node.Value.Count > 1)
            {
                for (int i = 0; i < node.Value.Count; i++)
                {
                    if (node.Value[i] == active)
                    {
                        bool sibitingFound = false;
                        for (int j = i + 1; j < node.Value.Count; j++)
                        {
                            if (node.Value[j].DockState == DockState.Docked || 
                                node.Value[j].DockState == DockState.TabbedDocument)
                            {
                                node.Value.ActiveElement = node.Value[j];
                                sibitingFound = true;
                                break;
                            }
                        }

                        if (!sibitingFound)
                        {
                            for (int j = i - 1; j >= 0; j--)
                            {
                                if (node.Value[j].DockState == DockState.Docked || 
                                    node.Value[j].DockState == DockState.TabbedDocument)
                                {
                                    node.Value.ActiveElement = node.Value[j];
                                    sibitingFound = true;
                                    break;
                                }
                            }
                        }

                        if (!sibitingFound)
                        {
                            node.Value.ActiveElement = active;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes a window or a whole LayoutList from this site, with an optional manager veto
        /// first. It returns false only on a veto; a window not found in the tree still returns
        /// true and still reports OnStateChanged when events are on.
        /// </summary>
        internal bool Remove(IDockable dockable, bool fireEvents)
        {
            if (fireEvents && this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(dockable, new DockingChangingEventArgs(DockState.Default, dockable.DockState, dockable)))
                {
                    return false;
                }
            }

            // For a LayoutList, the controls of all its windows leave Controls, but the windows
            // stay in the list; only the node is dropped, and only when it is not the root or the
            // main document group.
            if (dockable is LayoutList)
            {
                BinaryNode<LayoutList> node = this.FindLayoutList((LayoutList)dockable, this.rootNode);

                if (node != null)
                {
                    this.SuspendLayout();

                    for (int i = 0; i < node.Value.Count; i++)
                    {
                        this.Controls.Remove((Control)node.Value[i]);
                    }

                    if (node.Parent != null && node != this.rootDocumentNode)
                    {
                        if (node.Value.LayoutPresenter != null)
                        {
                            this.Controls.Remove((Control)node.Value.LayoutPresenter);
                            ((Control)node.Value.LayoutPresenter).Dispose();
                            node.Value.LayoutPresenter = null;
                        }

                        LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

                        if (linkNode != null)
                        {
                            this.documentLinkedList.Remove(linkNode);
                        }

                        node.Dettach();
                    }

                    this.ResumeLayout();
                }
            }
            else
            {
                BinaryNode<LayoutList> node = this.FindDockable(dockable, this.rootNode);

                if (node != null)
                {
                    this.SuspendLayout();
                    // The window's index is recorded so a neighbour can be activated after
                    // removal.
                    int position = 0;

                    for (int i = 0; i < node.Value.Count; i++)
                    {
                        if (node.Value[i] == dockable)
                        {
                            position = i;
                            break;
                        }
                    }

                    // In a floating site SetController turns this Default into Floating.
                    this.SetController(dockable, DockState.Default);

                    if (this.manager is DockingManager)
                    {
                        ((DockingManager)this.manager).PerformLayoutList(node.Value);
                    }

                    this.Controls.Remove((Control)dockable);
                    node.Value.Remove(dockable);

                    // An emptied group other than the root or the main document group is torn
                    // down; otherwise the window before the removed one becomes active. Removing B
                    // from [A, B, C] gives index 0, so A; removing A gives -1, clamped to 0, which
                    // is now B.
                    if (node.Value.Count == 0 && node.Parent != null && node != this.rootDocumentNode)
                    {
                        if (node.Value.LayoutPresenter != null)
                        {
                            this.Controls.Remove((Control)node.Value.LayoutPresenter);
                            ((Control)node.Value.LayoutPresenter).Dispose();
                            node.Value.LayoutPresenter = null;
                        }

                        LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

                        if (linkNode != null)
                        {
                            this.documentLinkedList.Remove(linkNode);
                        }

                        node.Dettach();
                    }
                    else
                    {
                        position--;
                        if (node.Value.Count > 0)
                        {
                            if (position < 0)
                            {
                                position = 0;
                            }

                            node.Value.ActiveElement = node.Value[position];
                        }
                    }

                    this.ResumeLayout();

                    // Removing the last window of a floating site disposes that site's host.
                    if (dockable.DockingSite != null)
                    {
                        if (dockable.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite)
                        {
                            if (((DockSite)dockable.DockingSite).GetSiteComplexity() == SiteComplexity.Empty)
                            {
                                if (dockable.DockingSite.Host != null)
                                {
                                    dockable.DockingSite.Host.Dispose();
                                }
                            }
                        }
                    }
                }
            }

            if (fireEvents && this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(dockable, new DockingChangedEventArgs(DockState.Default, dockable.DockState, dockable));
            }

            return true;
        }

        /// <summary>
        /// Takes a window out of the floating site it currently belongs to, hiding and unparenting
        /// its control, and disposes that site's host when nothing is left. Windows in other site
        /// types are left alone.
        /// </summary>
        private void FloatingRelease(IDockable window)
        {
            if (window.DockingSite != null && window.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite) 
            { 
                DockSite floatingContainer = window.DockingSite as DockSite;

                BinaryNode<LayoutList> node = floatingContainer.FindDockable(window, floatingContainer.rootNode);

                floatingContainer.Detach(node, window, true);

                if (((DockSite)window.DockingSite).GetSiteComplexity() == SiteComplexity.Empty)
                {
                    if (window.DockingSite.Host != null)
                    {
                        window.DockingSite.Host.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Docks a whole LayoutList group. An empty list is ignored. An emptied floating site of
        /// the list is disposed, and the list's old node in this tree is dropped. Without a host
        /// the first window is attached to the root at dockPosition and the rest become Fill tabs
        /// in its leaf. With a host, Fill adds every window as a tab of the host group; other sides
        /// attach the first window beside the host, put the rest in its leaf, and copy the host
        /// group's state.
        /// </summary>
        private void SetLayoutList(LayoutList list, IDockable host, DockPosition dockPosition)
        {
            if (list.Count == 0)
            {
                return;
            }

            this.SuspendLayout();
                       
            // When the list's floating site has become empty its host is disposed before the
            // windows move here.
            if (list.DockingSite != null)
            {
                if (list.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite)
                {
                    if (((DockSite)list.DockingSite).GetSiteComplexity() == SiteComplexity.Empty)
                    {
                        list.DockingSite.Host.Dispose();
                    }
                }
            }

            BinaryNode<LayoutList> node = FindLayoutList(list, this.rootNode);

            // The list's old node is removed unless it is the root or the main document group.
            if (node != null && node.Parent != null && node != this.rootDocumentNode)
            {
                if (node.Value.LayoutPresenter != null)
                {
                    this.Controls.Remove((Control)node.Value.LayoutPresenter);
                    ((Control)node.Value.LayoutPresenter).Dispose();
                    node.Value.LayoutPresenter = null;
                }

                LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

                if (linkNode != null)
                {
                    this.documentLinkedList.Remove(linkNode);
                }

                node.Dettach();
            }

            // The list itself is marked Docked, or Floating in a floating site.
            this.SetController(list, DockState.Docked);

            if (host == null)
            {
                list[0].DockPosition = dockPosition;

                this.SetController(list[0], DockState.Docked);

                this.Attach(list[0], this.rootNode);
                // Attach builds a new leaf list, so the window's leaf is found again by search to
                // append the other windows.
                BinaryNode<LayoutList> headNode = FindDockable(list[0], this.rootNode);

                if (headNode != null)
                {
                    for (int i = 1; i < list.Count; i++)
                    {
                        list[i].DockPosition = DockPosition.Fill;
                        this.SetController(list[i], DockState.Docked);

                        Control control = list[i] as Control;

                        if (control != null && !this.Contains(control))
                        {
                            this.Controls.Add(control);
                        }

                        headNode.Value.Add(list[i]);
                    }

                    headNode.Value.HidePosition = dockPosition;
                    // The tab that was active in the source list stays active.
                    headNode.Value.ActiveElement = list.ActiveElement;
                }
                else
                {
                    this.OnError(new ErrorEventArgs(new Exception("Host IDockable window not found.")));
                }
            }
            else
            {
                BinaryNode<LayoutList> hostNode = FindDockable(host, this.rootNode);

                if (hostNode != null)
                {
                    if (dockPosition == DockPosition.Fill)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Windows joining a document group become TabbedDocument tabs;
                            // otherwise they fill the group as Docked windows.
                            if (hostNode.Value.DockState == DockState.TabbedDocument)
                            {
                                this.SetController(list[i], DockState.TabbedDocument);
                            }
                            else
                            {
                                list[i].DockPosition = DockPosition.Fill;
                                this.SetController(list[i], DockState.Docked);
                            }

                            Control control = list[i] as Control;

                            if (control != null && !this.Contains(control))
                            {
                                this.Controls.Add(control);
                            }

                            hostNode.Value.Add(list[i]);
                        }
                        
                        hostNode.Value.ActiveElement = list.ActiveElement;
                    }
                    else
                    {
                        list[0].DockPosition = dockPosition;

                        if (list[0].DockPosition == DockPosition.Fill)
                        {
                            this.OnError(new ErrorEventArgs(new Exception("Fill dock position apply only exist host dockable.")));
                        }
                        else
                        {
                            if (hostNode.Value.DockState == DockState.TabbedDocument)
                            {
                                this.SetController(list[0], DockState.TabbedDocument);
                            }
                            else
                            {
                                this.SetController(list[0], DockState.Docked);
                            }

                            this.Attach(list[0], hostNode);
                            BinaryNode<LayoutList> headNode = FindDockable(list[0], this.rootNode);

                            if (hostNode != null)
                            {
                                for (int i = 1; i < list.Count; i++)
                                {
                                    list[i].DockPosition = DockPosition.Fill;

                                    if (hostNode.Value.DockState == DockState.TabbedDocument)
                                    {
                                        this.SetController(list[i], DockState.TabbedDocument);
                                    }
                                    else
                                    {
                                        this.SetController(list[i], DockState.Docked);
                                    }

                                    Control control = list[i] as Control;

                                    if (control != null && !this.Contains(control))
                                    {
                                        this.Controls.Add(control);
                                    }

                                    headNode.Value.Add(list[i]);
                                }

                                // The new group copies the host group's state and HidePosition; a
                                // document group is then registered right after the host in the
                                // group list.
                                headNode.Value.DockState = hostNode.Value.DockState;
                                headNode.Value.HidePosition = hostNode.Value.HidePosition;
                                headNode.Value.ActiveElement = list.ActiveElement;

                                if (headNode.Value.DockState == DockState.TabbedDocument)
                                {
                                    LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(hostNode);

                                    if (linkNode != null)
                                    {
                                        this.documentLinkedList.AddAfter(linkNode, headNode);
                                    }
                                }
                            }
                            else
                            {
                                this.OnError(new ErrorEventArgs(new Exception("Host IDockable window not found.")));
                            }
                        }
                    }
                }
                else
                {
                    this.OnError(new ErrorEventArgs(new Exception("Host IDockable window not found.")));
                }
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Refuses to split a window's own group against itself: when the window and the host are
        /// in the same node and that node holds only one window. A null host or a window not yet in
        /// this tree is always valid.
        /// </summary>
        private bool ValidHost(IDockable window, IDockable host, DockPosition dockPosition)
        {
            BinaryNode<LayoutList> windowNode = this.FindDockable(window, this.rootNode);

            if (windowNode != null)
            {
                BinaryNode<LayoutList> hostNode = this.FindDockable(host, this.rootNode);

                if (host != null && hostNode != null && hostNode.Value.Count == 1 && windowNode == hostNode)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Error Event

        /// <summary>
        /// Failures inside docking methods are reported through this event instead of being thrown;
        /// with no subscriber they pass silently.
        /// </summary>
        private ErrorEventHandler errorHandler;

        /// <summary>
        /// Accessors are synchronized on the instance, like PostLayout.
        /// </summary>
        public event ErrorEventHandler Error
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.errorHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.errorHandler -= value;
            }
        }

        /// <summary>
        /// Calls the error handlers with this site as sender when any are attached.
        /// </summary>
        protected void OnError(ErrorEventArgs e)
        {
            if (this.errorHandler != null)
            {
                this.errorHandler(this, e);
            }
        }

        #endregion

        #region IDockingSite Members

        /// <summary>
        /// Gets a list of all presenters in the docking site
        /// </summary>
        internal List<ILayoutPresenter> Presenters
        {
            get
            {
                // A new list is built on every call, in child order; 4 is only the starting
                // capacity.
                List<ILayoutPresenter> presenters = new List<ILayoutPresenter>(4);
                
                foreach (Control control in this.Controls)
                {
                    ILayoutPresenter presenter = control as ILayoutPresenter;

                    if (presenter != null)
                    {
                        presenters.Add(presenter);
                    }
                }

                return presenters;
            }
        }

        /// <summary>
        /// Gets the number of visible presenters in the docking site
        /// </summary>
        internal int VisiblePresentersCount
        {
            get
            {
                // Counts presenter children whose Visible flag is set.
                int count = 0;

                foreach (Control control in this.Controls)
                {
                    if (control.Visible && control is ILayoutPresenter)
                    {
                        count++;
                    }
                }

                return count;
            }
        }        

        /// <summary>
        /// Collects every IDockable child control. Windows hidden but still in Controls are
        /// included; windows whose control has been removed are not.
        /// </summary>
        public DockableWindowCollection GetRegisteredDockables()
        {
            DockableWindowCollection list = new DockableWindowCollection();

            foreach (Control control in this.Controls)
            {
                if (control is IDockable)
                {
                    list.Add(control as IDockable);
                }
            }

            return list;
        }

        /// <summary>
        /// Setting the root replaces the tree only; Controls and the document group list are
        /// recreated from it by RebuildSite.
        /// </summary>
        internal BinaryNode<LayoutList> RootNode
        {
            get
            {
                return this.rootNode;
            }

            set
            {
                this.rootNode = value;
            }
        }

        /// <summary>
        /// Grafts an existing subtree next to a host window; nothing happens when the host is not
        /// in this tree.
        /// </summary>
        internal void SetDock(BinaryNode<LayoutList> node, IDockable host, DockPosition dockPosition)
        {
            this.SuspendLayout();
            BinaryNode<LayoutList> hostNode = FindDockable(host, this.rootNode);

            if (hostNode != null)
            {
                this.AddControlsByNode(node);
                this.AttachNode(node, hostNode, dockPosition);
            }

            this.ResumeLayout();
        }
        /// <summary>
        /// Grafts an existing subtree at the root on the given side.
        /// </summary>
        internal void SetDock(BinaryNode<LayoutList> node, DockPosition dockPosition)
        {
            this.SuspendLayout();
            this.AddControlsByNode(node);
            this.AttachNode(node, this.rootNode, dockPosition);
            this.ResumeLayout();
        }

        #endregion

        /// <summary>
        /// Changing this affects the limits of the next drag, not a drag in progress.
        /// </summary>
        public int PresenterMinSize
        {
            get
            {
                return this.minSize;
            }
            set
            {
                this.minSize = value;
            }
        }

        /// <summary>
        /// Prepares a subtree moved from elsewhere: every node's presenter reference is cleared,
        /// each list and window is marked Docked here, and every window's control is added to this
        /// site, recursing through both children.
        /// </summary>
        private void AddControlsByNode(BinaryNode<LayoutList> node)
        {
            if (node != null)
            {
                node.Value.LayoutPresenter = null;
                this.SetController(node.Value, DockState.Docked);

                for (int i = 0; i < node.Value.Count; i++)
                {
                    this.Controls.Add((Control)node.Value[i]);
                    this.SetController(node.Value[i], DockState.Docked);
                }

                this.AddControlsByNode(node.Left);
                this.AddControlsByNode(node.Right);
            }
        }

        /// <summary>
        /// Splices a subtree next to a host node. A root leaf takes it as its Left child. A
        /// non-root leaf is replaced in its parent by a new node holding both, and the host's size
        /// is split in half. An inner node with one child reuses that child as the sibling; one
        /// with two children first moves both under a new node. The side decides child order and
        /// orientation.
        /// </summary>
        private void AttachNode(BinaryNode<LayoutList> node, BinaryNode<LayoutList> host, DockPosition position)
        {
            BinaryNode<LayoutList> windowLeaf = node;
            windowLeaf.Value.BuildList = true;
            BinaryNode<LayoutList> hostLeaf;

            if (host.IsLeaf)
            {
                if (host == this.rootNode)
                {
                    host.Left = windowLeaf;
                    return;
                }

                // The new node is created as hostLeaf, put in the host's place, then the names are
                // swapped so host refers to the new parent and hostLeaf to the old leaf.
                hostLeaf = new BinaryNode<LayoutList>();
                hostLeaf.Value = new LayoutList();
                hostLeaf.Value.PreferredDockSize = host.Value.PreferredDockSize;

                BinaryNode<LayoutList> subHost = hostLeaf;
                
                if (host.Parent.Left == host)
                {
                    host.Parent.Left = hostLeaf;                
                }
                else if (host.Parent.Right == host)
                {
                    host.Parent.Right = hostLeaf;
                }

                hostLeaf = host;
                host = subHost;

                // Side by side each half gets half the old width; stacked each gets half the
                // height. A host 400 pixels wide docked Left gives 200 to each.
                if ((position == DockPosition.Left) || (position == DockPosition.Right))
                {
                    windowLeaf.Value.PreferredDockSize = new Size(host.Value.PreferredDockSize.Width / 2,
                        windowLeaf.Value.PreferredDockSize.Height);
                    hostLeaf.Value.PreferredDockSize = new Size(host.Value.PreferredDockSize.Width / 2, 
                        hostLeaf.Value.PreferredDockSize.Height);
                }
                else
                {
                    windowLeaf.Value.PreferredDockSize = new Size(windowLeaf.Value.PreferredDockSize.Width,
                        host.Value.PreferredDockSize.Height / 2);
                    hostLeaf.Value.PreferredDockSize = new Size(hostLeaf.Value.PreferredDockSize.Width, 
                        host.Value.PreferredDockSize.Height / 2);
                }
            }
            else if (host.Right == null)
            {
                hostLeaf = host.Left;
            }
            else if (host.Left == null)
            {
                hostLeaf = host.Right;
            }
            else
            {
                // Both children are pushed down into a new node that keeps the old orientation, so
                // the grafted subtree becomes a sibling of the whole former content.
                hostLeaf = new BinaryNode<LayoutList>();
                hostLeaf.Value = new LayoutList();
                hostLeaf.Value.PreferredDockSize = windowLeaf.Value.PreferredDockSize;
                hostLeaf.Value.Orientation = host.Value.Orientation;
                hostLeaf.Left = host.Left;
                hostLeaf.Right = host.Right;
            }

            // Horizontal places children side by side for Left and Right; Top and Bottom switch to
            // Vertical.
            host.Value.Orientation = Orientation.Horizontal;

            if ((position == DockPosition.Left) || (position == DockPosition.Top))
            {
                host.Left = windowLeaf;
                host.Right = hostLeaf;

                if (position == DockPosition.Top)
                {
                    host.Value.Orientation = Orientation.Vertical;
                }
            }
            else
            {
                host.Left = hostLeaf;
                host.Right = windowLeaf;

                if (position == DockPosition.Bottom)
                {
                    host.Value.Orientation = Orientation.Vertical;
                }
            }
        }

        /// <summary>
        /// Binds a window to this site and its manager and sets its state, but a floating site
        /// always sets Floating whatever state is asked for. Windows that do not implement the
        /// internal docking interface are left untouched.
        /// </summary>
        private void SetController(IDockable window, DockState state)
        {
            ISupportDockingInternal controller = window as ISupportDockingInternal;

            if (controller != null)
            {
                controller.SetDockingSite(this);
                controller.SetDockManager(this.DockingManager);

                if (this.DockingSiteType == DockingSiteType.FloatingContainerSite)
                {
                    controller.SetState(DockState.Floating);
                }
                else
                {
                    controller.SetState(state);
                }
            }
        }

        /// <summary>
        /// Sets only the state, leaving site and manager unchanged, and ignores the floating-site
        /// override.
        /// </summary>
        private void SetStateInternal(IDockable window, DockState state)
        {
            ISupportDockingInternal controller = window as ISupportDockingInternal;

            if (controller != null)
            {
                controller.SetState(state);
            }
        }

        /// <summary>
        /// Unbinds a window from site and manager and returns it to Default.
        /// </summary>
        private void ResetController(IDockable window)
        {
            ISupportDockingInternal controller = window as ISupportDockingInternal;

            if (controller != null)
            {
                controller.SetDockingSite(null);
                controller.SetDockManager(null);
                controller.SetState(DockState.Default);
            }
        }

        /// <summary>
        /// Adds a window's control to this site, wraps the window in a new Docked leaf, and splices
        /// that leaf next to node by the same rules as AttachNode, using the window's DockPosition.
        /// Returns the new leaf. Attaching a Right window to a 600-pixel leaf gives both leaves
        /// 300, with the old leaf on the left.
        /// </summary>
        private BinaryNode<LayoutList> Attach(IDockable window, BinaryNode<LayoutList> node)
        {
            Control control = window as Control;

            if (control != null && !this.Contains(control))
            {
                this.Controls.Add(control);
            }

            BinaryNode<LayoutList> windowLeaf = new BinaryNode<LayoutList>();
            windowLeaf.Value = new LayoutList();
            this.SetController(windowLeaf.Value, DockState.Docked);
            windowLeaf.Value.Add(window);
            // The leaf starts at the window's preferred size; a leaf split below halves it.
            windowLeaf.Value.PreferredDockSize = window.PreferredDockSize;
            windowLeaf.Value.Visible = true;
            BinaryNode<LayoutList> hostNode;

            if (node.IsLeaf)
            {
                if (node == this.rootNode)
                {
                    node.Left = windowLeaf;
                    return windowLeaf;
                }

                hostNode = new BinaryNode<LayoutList>();
                hostNode.Value = new LayoutList();
                hostNode.Value.PreferredDockSize = node.Value.PreferredDockSize;                
                BinaryNode<LayoutList> subHost = hostNode;

                if (node.Parent.Left == node)
                {
                    node.Parent.Left = hostNode;                    
                }
                else if (node.Parent.Right == node)
                {
                    node.Parent.Right = hostNode;
                }

                hostNode = node;
                node = subHost;

                if (window.DockPosition == DockPosition.Left || window.DockPosition == DockPosition.Right)
                {
                    windowLeaf.Value.PreferredDockSize = new Size(node.Value.PreferredDockSize.Width / 2, windowLeaf.Value.PreferredDockSize.Height);
                    hostNode.Value.PreferredDockSize = new Size(node.Value.PreferredDockSize.Width / 2, hostNode.Value.PreferredDockSize.Height);
                }
                else
                {
                    windowLeaf.Value.PreferredDockSize = new Size(windowLeaf.Value.PreferredDockSize.Width, node.Value.PreferredDockSize.Height / 2);
                    hostNode.Value.PreferredDockSize = new Size(hostNode.Value.PreferredDockSize.Width, node.Value.PreferredDockSize.Height / 2);
                }
            }
            else if (node.Right == null)
            {
                // With one child, that child becomes the sibling and the new leaf takes the empty
                // slot.
                hostNode = node.Left;
            }
            else if (node.Left == null)
            {
                hostNode = node.Right;
            }
            else
            {
                // With A and B side by side at the root, docking C at Top gives a Vertical root
                // with C above a new node holding A and B.
                hostNode = new BinaryNode<LayoutList>();
                hostNode.Value = new LayoutList();
                hostNode.Value.PreferredDockSize = windowLeaf.Value.PreferredDockSize;
                hostNode.Value.Orientation = node.Value.Orientation;
                hostNode.Left = node.Left;
                hostNode.Right = node.Right;
            }

            node.Value.Orientation = Orientation.Horizontal;

            if (window.DockPosition == DockPosition.Left || window.DockPosition == DockPosition.Top)
            {
                node.Left = windowLeaf;
                node.Right = hostNode;

                if (window.DockPosition == DockPosition.Top) node.Value.Orientation = Orientation.Vertical;
            }
            else
            {
                node.Left = hostNode;
                node.Right = windowLeaf;

                if (window.DockPosition == DockPosition.Bottom) node.Value.Orientation = Orientation.Vertical;
            }

            return windowLeaf;
        }

        #region Internal Members

        /// <summary>
        /// Reports whether a document container exists. Setting true creates one by docking a
        /// placeholder document and removing it again, which leaves an empty main group. Setting
        /// false removes the main group only when it is an empty leaf with a parent; otherwise at
        /// design time a warning is shown and nothing changes.
        /// </summary>
        internal bool TdiContainerVisible
        {
            get
            {
                return !(this.rootDocumentNode == null);
            }
            set
            {
                if (value)
                {
                    if (this.rootDocumentNode != null)
                    {
                        return;
                    }
                    this.SuspendLayout();

                    if (this.dummyPane != null)
                    {
                        this.dummyPane.Dispose();
                        this.dummyPane = null;
                    }

                    this.dummyPane = new DocumentPane();

                    this.SetDocument(this.dummyPane);
                    // Remove keeps the main document group in the tree even when it becomes empty,
                    // which is what leaves the empty container in place.
                    this.Remove(this.dummyPane);

                    this.ResumeLayout();
                }
                else
                {
                    if (this.rootDocumentNode != null)
                    {
                        if (this.rootDocumentNode.IsLeaf && this.rootDocumentNode.Value.Count == 0)
                        {
                            if (this.rootDocumentNode.Parent != null)
                            {
                                this.SuspendLayout();

                                if (this.rootDocumentNode.Value.LayoutPresenter != null)
                                {
                                    this.Controls.Remove((Control)this.rootDocumentNode.Value.LayoutPresenter);
                                    ((Control)this.rootDocumentNode.Value.LayoutPresenter).Dispose();
                                    this.rootDocumentNode.Value.LayoutPresenter = null;
                                }

                                // Clearing empties the whole group list, not just the main group's
                                // entry.
                                this.documentLinkedList.Clear();
                                this.rootDocumentNode.Dettach();
                                this.rootDocumentNode = null;

                                this.ResumeLayout();
                            }
                        }
                        else
                        {
                            if (this.DesignMode)
                            {
                                MessageBox.Show("First remove all documents from document container to hide it.", null,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places one child window at explicit bounds and visibility, and focuses it when visible;
        /// windows that are not children of this site are ignored.
        /// </summary>
        internal void SetExplicitLayout(IDockable window, Rectangle bounds, bool visible)
        {
            this.SuspendLayout();
            Control control = window as Control;

            if (control != null && this.Contains(control))
            {
                control.Visible = visible;
                control.Bounds = bounds;

                if (control.Visible)
                {
                    control.Focus();
                }
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Lays out a group: the first window becomes active if none is, the active control gets
        /// the bounds and is shown, and it receives focus only when focus is not already inside
        /// this site. Every other child window in the list is hidden at the same bounds.
        /// </summary>
        internal void SetExplicitLayout(LayoutList list, Rectangle bounds)
        {
            this.SuspendLayout();

            if (list.ActiveElement == null && list.Count > 0)
            {
                list.ActiveElement = list[0];
            }

            Control activeElement = list.ActiveElement as Control;

            if (activeElement != null && this.Contains(activeElement))
            {
                activeElement.Bounds = bounds;
                activeElement.Visible = true;

                if (activeElement.Visible && !this.ContainsFocus)
                {
                    activeElement.Focus();
                }
            }

            foreach (Control control in list)
            {
                if ((control != list.ActiveElement) &&
                    (control != null) && this.Contains(control))
                {
                    control.Visible = false;
                    control.Bounds = bounds;
                }
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Rebuilds Controls and the document bookkeeping from the current tree, then registers the
        /// site with the manager if it is missing. Non-floating sites first drop their presenters
        /// and, outside design mode, every child control; floating sites keep their controls.
        /// </summary>
        internal void RebuildSite()
        {
            this.SuspendLayout();
            
            if (this.siteType != DockingSiteType.FloatingContainerSite)
            {
                int i = 0;
                while (i < this.Controls.Count)
                {
                    if (this.Controls[i] is ILayoutPresenter)
                    {
                        this.Controls.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                // At design time non-presenter controls stay so the designer keeps its components.
                if (!this.DesignMode)
                {
                    this.Controls.Clear();
                }
            }

            this.documentLinkedList.Clear();
            this.rootDocumentNode = null;

            this.RecreateNodeControls(this.rootNode);
            
            if (!this.DockingManager.DockingSites.Contains(this))
            {
                this.DockingManager.DockingSites.Add(this);
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Walks the tree children first, re-adding each leaf's controls and keeping hidden windows
        /// invisible. A leaf with any TabbedDocument window becomes a document group and is
        /// appended to the group list, the first such leaf becoming the main group. Each leaf's
        /// BuildList is recomputed.
        /// </summary>
        private void RecreateNodeControls(BinaryNode<LayoutList> node)
        {
            if (node == null)
            {
                return;
            }

            this.SetController(node.Value, node.Value.DockState);
            this.RecreateNodeControls(node.Left);
            this.RecreateNodeControls(node.Right);

            if (node.IsLeaf)
            {
                int i;

                for (i = 0; i < node.Value.Count; i++)
                {
                    Control control = node.Value[i] as Control;

                    if (control != null)
                    {
                        this.Controls.Add(control);

                        if (node.Value[i].DockState == DockState.Hidden)
                        {
                            control.Visible = false;
                        }
                    }
                }

                bool isTabbed = false;

                for (i = 0; i < node.Value.Count; i++)
                {
                    if (node.Value[i].DockState == DockState.TabbedDocument)
                    {
                        isTabbed = true;
                        break;
                    }
                }

                if (isTabbed)
                {
                    node.Value.DockState = DockState.TabbedDocument;

                    if (this.rootDocumentNode == null)
                    {
                        this.rootDocumentNode = node;
                    }

                    this.documentLinkedList.AddLast(node);
                }

                // A non-root empty leaf becomes the main document group when none was found yet,
                // so an empty document container in a saved tree survives a rebuild.
                if (node.Parent != null && node.Value.Count == 0)
                {
                    if (this.rootDocumentNode == null)
                    {
                        this.rootDocumentNode = node;
                        this.rootDocumentNode.Value.DockState = DockState.TabbedDocument;
                    }
                }

                if (this.manager is DockingManager)
                {
                    ((DockingManager)this.manager).PerformLayoutList(node.Value);
                }

                node.Value.BuildList = this.IsBuildNode(node);
            }
        }

        /// <summary>
        /// Walks the tree like RecreateNodeControls but swaps each stored window for the child
        /// control with the same ID; windows without a match stay as they are.
        /// </summary>
        private void RecreateCodeDomNodeControls(BinaryNode<LayoutList> node)
        {
            if (node == null)
            {
                return;
            }

            this.SetController(node.Value, node.Value.DockState);
            this.RecreateCodeDomNodeControls(node.Left);
            this.RecreateCodeDomNodeControls(node.Right);

            if (node.IsLeaf)
            {
                for (int i = 0; i < node.Value.Count; i++)
                {
                    IDockable window = this.FindDockableByGuid(node.Value[i].ID);

                    if (window != null)
                    {
                        node.Value[i] = window;
                    }
                }

                if (this.manager is DockingManager)
                {
                    ((DockingManager)this.manager).PerformLayoutList(node.Value);
                }
            }
        }

        /// <summary>
        /// Linear search over child controls; returns the first IDockable with the ID, or null.
        /// </summary>
        public IDockable FindDockableByGuid(Guid id)
        {
            for (int i = 0; i < this.Controls.Count; i++)
            {
                IDockable dockable = this.Controls[i] as IDockable;

                if (dockable != null && dockable.ID == id)
                {
                    return dockable;
                }
            }
            return null;
        }

        /// <summary>
        /// For a LayoutList the node whose list is that exact instance is returned. Otherwise the
        /// search checks the node's own list first, then the Left subtree, then the Right, and
        /// returns the first match or null.
        /// </summary>
        internal BinaryNode<LayoutList> FindDockable(IDockable window, BinaryNode<LayoutList> node)
        {
            if (node == null)
            {
                return null;
            }

            if (window is LayoutList)
            {
                return this.FindLayoutList((LayoutList)window, node);
            }
            else if (node.Value.Contains(window))
            {
                return node;
            }
            else
            {
                BinaryNode<LayoutList> result = FindDockable(window, node.Left);

                if (result == null)
                {
                    result = FindDockable(window, node.Right);
                }

                return result;
            }
        }

        /// <summary>
        /// Matches by reference, searching the node, then Left, then Right.
        /// </summary>
        private BinaryNode<LayoutList> FindLayoutList(LayoutList list, BinaryNode<LayoutList> node)
        {
            if (node == null)
            {
                return null;
            }

            if (node.Value == list)
            {
                return node;
            }
            else
            {
                BinaryNode<LayoutList> result = this.FindLayoutList(list, node.Left);

                if (result == null)
                {
                    result = this.FindLayoutList(list, node.Right);
                }

                return result;
            }
        }

        /// <summary>
        /// Classifies how full the site is. A floating site looks at the root's only child: none is
        /// Empty, a leaf with more than one window is ComplexMultiple, a leaf with one is Plain,
        /// and an inner child falls through. Any other node with two children is ComplexPlanar, one
        /// child gives Plain or ComplexMultiple by its window count, and anything else is Empty.
        /// </summary>
        internal SiteComplexity GetSiteComplexity()
        {
            BinaryNode<LayoutList> node = this.RootNode;

            if (node == null)
            {
                return SiteComplexity.Unknown;
            }

            if (this.DockingSiteType == DockingSiteType.FloatingContainerSite)
            { 
                // The Right child is chosen only when the root is an inner node with no Left
                // child.
                if(!node.IsLeaf && node.Left == null)
                {
                    node = node.Right; 
                }
                else
                {
                    node = node.Left;
                }

                if(node == null)
                {
                    return SiteComplexity.Empty;
                }

                if(node.IsLeaf)
                {
                    return node.Value.Count > 1 ? SiteComplexity.ComplexMultiple : SiteComplexity.Plain;
                }
            }

            if (!node.IsLeaf)
            {
                if (node.Left != null && node.Right != null)
                {
                    return SiteComplexity.ComplexPlanar;
                }
                else if (node.Left != null)
                {
                    if (node.Left.Value.Count > 1)
                    {
                        return SiteComplexity.ComplexMultiple;
                    }

                    return SiteComplexity.Plain;
                }
                else if (node.Right != null)
                {
                    if (node.Right.Value.Count > 1)
                    {
                        return SiteComplexity.ComplexMultiple;
                    }

                    return SiteComplexity.Plain;
                }
            }

            return SiteComplexity.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The area in which windows may be docked; by default the whole client area.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("")]
        [Localizable(false)]
        [Category("Appearance")]
        public virtual Rectangle DockingArea
        {
            get
            {
                return this.ClientRectangle;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEmpty
        {            
            // Builds a new collection of registered windows on each call; empty means no IDockable
            // child control.
            get
            {
                DockableWindowCollection tempList = this.ManagedDockables;

                if (tempList != null && tempList.Count > 0)
                {
                    return false;
                }

                return true;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DockableWindowCollection ManagedDockables
        {
            get
            {
                return this.GetRegisteredDockables();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Control Host
        {
            get
            {
                return this.Parent;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Form HostForm
        {
            get
            {
                return this.FindForm();
            }
        }

        [DefaultValue(DockingSiteType.HostContainerSite)]
        public DockingSiteType DockingSiteType
        {
            get
            {
                return this.siteType;
            }
        }

        /// <summary>
        /// Assigning the manager also hands it and this site to the layout engine.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDockManager DockingManager
        {
            get
            {
                return this.manager;
            }
            set
            {
                this.manager = value;
                this.dockLayout.SetDockManager(value);
                this.dockLayout.SetDockingSite(this);
            }
        }

        /// <summary>
        /// False when the parent is missing, has no handle or is disposed; otherwise tests the
        /// screen point, converted to client coordinates, against DockingArea.
        /// </summary>
        public bool IsOverDockingArea(Point mousePosition)
        {
            if (this.Parent == null || !this.Parent.IsHandleCreated
                    || this.Parent.IsDisposed)
            {
                return false;
            }

            Point p = this.PointToClient(mousePosition);

            if (this.DockingArea.Contains(p))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Dock Actions

        /// <summary>
        /// Docks at the root on the given side.
        /// </summary>
        public void SetDock(IDockable window, DockPosition dockPosition)
        {
            this.SetDock(window, null, dockPosition);
        }

        /// <summary>
        /// Docks a window or a LayoutList group. After the checks, a window is released from any
        /// floating site, detached from its current node here, given the new side and Docked state,
        /// then docked at the root or next to the host. The state saved at the start is reported as
        /// the old state.
        /// </summary>
        public void SetDock(IDockable window, IDockable host, DockPosition dockPosition)
        {            
            DockState state = window.DockState;

            if (!this.EnsureDocked(window, host, dockPosition))
            {
                return;
            }

            if (window is LayoutList)
            {
                this.SetLayoutList((LayoutList)window, host, dockPosition);

                if (this.manager is DockingManager)
                {
                    ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, state, window));
                }
                return;
            }

            this.SuspendLayout();
            this.FloatingRelease(window);
            BinaryNode<LayoutList> windowNode = this.FindDockable(window, this.rootNode);
            // Detach with removeWindow hides and unparents the control; Attach or the tab-add
            // paths add it back.
            this.Detach(windowNode, window, true);
            window.DockPosition = dockPosition;
            this.SetController(window, DockState.Docked);

            if (host == null)
            {
                this.DockToRootNode(window, dockPosition);
            }
            else
            {
                this.DockToHostNode(window, host, dockPosition);
            }

            this.ResumeLayout();

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, state, window));
            }
        }

        /// <summary>
        /// Moves a tool window into a new floating site created by the manager; documents are never
        /// floated. The window is removed here without events and docked Left in the new site,
        /// where SetController turns its state into Floating.
        /// </summary>
        public void Float(IDockable window)
        {
            if (window != null)
            {
                if (window.DockType == DockType.Document)
                {
                    return;
                }
            }

            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.Floating, window.DockState, window)))
                {
                    return;
                }
            }

            this.Remove(window, false);

            // This overload casts the manager to DockingManager without checking.
            IDockingSite site = ((DockingManager)this.manager).CreateFloatingSite(window.PreferredFloatSize);

            if (site != null)
            {
                site.SetDock(window, DockPosition.Left);
            }

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(DockState.Floating, window.DockState, window));
            }
        }

        /// <summary>
        /// Same as Float(window) but the floating site is created at a position and size, and is
        /// laid out at once.
        /// </summary>
        public void Float(IDockable window, Point position, Size size)
        {
            if (window != null)
            {
                if (window.DockType == DockType.Document)
                {
                    return;
                }
            }

            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.Floating, window.DockState, window)))
                {
                    return;
                }
            }

            this.Remove(window, false);

            IDockingSite site = this.manager.CreateFloatingSite(window, position, size);

            if (site != null)
            {
                site.SetDock(window, DockPosition.Left);
                ((DockSite)site).PerformLayout();
            }

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(DockState.Floating, window.DockState, window));
            }
        }

        /// <summary>
        /// Same as Float(window) but the floating site is created from screen bounds, and is laid
        /// out at once.
        /// </summary>
        public void Float(IDockable window, Rectangle screenBounds)
        {
            if (window != null)
            {
                if (window.DockType == DockType.Document)
                {
                    return;
                }
            }

            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.Floating, window.DockState, window)))
                {
                    return;
                }
            }

            this.Remove(window, false);

            IDockingSite site = this.manager.CreateFloatingSite(window, screenBounds);

            if (site != null)
            {
                site.SetDock(window, DockPosition.Left);
                ((DockSite)site).PerformLayout();
            }
            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(DockState.Floating, window.DockState, window));
            }
        }

        /// <summary>
        /// Shows a window already in this tree. An auto-hidden window brings back every auto-hidden
        /// window of its group as Docked; otherwise the window alone becomes TabbedDocument for
        /// documents or Docked, and its form is shown if hidden. The group and all its ancestors
        /// are marked for layout, and the layout engine runs directly on that group.
        /// </summary>
        public void Show(IDockable window)
        {
            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.Docked, window.DockState, window)))
                {
                    return;
                }
            }
            BinaryNode<LayoutList> node = this.FindDockable(window, this.rootNode);

            if (node == null)
            {
                return;
            }

            if (window.DockState == DockState.AutoHide)
            {
                for (int i = 0; i < node.Value.Count; i++)
                {
                    if (node.Value[i].DockState == DockState.AutoHide)
                    {
                        this.SetController(node.Value[i], DockState.Docked);

                        this.Controls.Add((Control)node.Value[i]);
                    }
                }
            }
            else
            {
                this.SetController(window, window.DockType == DockType.Document ? DockState.TabbedDocument : DockState.Docked);
                this.Controls.Add((Control)window);

                // SetController has just bound the window to this site, so this is the form
                // hosting this site.
                if (window.DockingSite.HostForm != null)
                {
                    if (!window.DockingSite.HostForm.Visible)
                    {
                        window.DockingSite.HostForm.Visible = true;
                    }
                }
            }

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).PerformLayoutList(node.Value);
            }

            // Every ancestor is marked so the path down to the shown group is rebuilt.
            for (BinaryNode<LayoutList> i = node; i != null; i = i.Parent)
            {
                i.Value.BuildList = true;
            }

            this.dockLayout.SplitNode = node;
            node.Value.ActiveElement = window;
            this.dockLayout.Layout(this, new LayoutEventArgs(this, "Bounds"));

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, window.DockState, window));
            }
        }

        public void Hide(IDockable window)
        {
            this.Hide(window, false);
        }

        /// <summary>
        /// Hides or auto-hides a window. The window's Closing event can cancel first, then the
        /// manager can veto. Document groups and floating sites cannot auto-hide. Hiding a visible
        /// window activates a sibling; a window that was already hidden gets an extra layout pass.
        /// Closed is raised at the end in both modes.
        /// </summary>
        public void Hide(IDockable window, bool autoHide)
        {
            ISupportDockingInternal controller = window as ISupportDockingInternal;

            if (controller != null)
            {
                CancelEventArgs closingArgs = new CancelEventArgs();
                controller.RaiseClosing(window, closingArgs);

                if (closingArgs.Cancel)
                {
                    return;
                }
            }

            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(autoHide ? DockState.AutoHide : DockState.Hidden, window.DockState, window)))
                {
                    return;
                }
            }

            BinaryNode<LayoutList> node = this.FindDockable(window, this.rootNode);

            if (node == null)
            {
                return;
            }

            if ((node.Value.DockState == DockState.TabbedDocument && autoHide == true) ||
                (window.DockingSite != null && window.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite && autoHide == true))
            {
                return;
            }

            this.SuspendLayout();

            // Whether the control was already invisible decides both sibling activation and the
            // extra layout.
            bool wasHidden = false;
            
            Control control = window as Control;

            if (control != null)
            {
                if(!control.Visible)
                {
                    wasHidden = true;
                }

                control.Visible = false;
            }

            if (autoHide)
            {
                this.SetController(window, DockState.AutoHide);
            }
            else
            {
                this.SetController(window, DockState.Hidden);

                if (!wasHidden)
                {
                    this.ActivateSibling(window, node);
                }
            }

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).PerformLayoutList(node.Value);
            }

            // The group drops out of the layout when no visible window remains in it.
            node.Value.BuildList = this.IsBuildNode(node);

            if (wasHidden)
            {
                this.PerformLayout();
            }

            this.ResumeLayout();

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(autoHide ? DockState.AutoHide : DockState.Hidden, window.DockState, window));
            }

            controller = window as ISupportDockingInternal;

            if (controller != null)
            {
                controller.RaiseClosed(window, new EventArgs());
            }
        }
        
        public void Remove(IDockable dockable)
        {
            this.Remove(dockable, true);
        }

        #endregion

        #region State Persistance Functions

        /// <summary>
        /// Replaces the tree reference only, which must be a BinaryNode of LayoutList like the one
        /// SaveState returns; RebuildSite recreates controls from it.
        /// </summary>
        public void LoadState(object state)
        {
            this.rootNode = (BinaryNode<LayoutList>)state;
        }

        /// <summary>
        /// Returns the live tree, not a copy, so later changes to the site show in the returned
        /// object.
        /// </summary>
        public object SaveState()
        {
            return this.rootNode;
        }

        #endregion        

        #region IMessageFilter Members

        /// <summary>
        /// The active window of the first presenter that reports itself active, or null.
        /// </summary>
        public IDockable Active
        {
            get
            {
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    ILayoutPresenter presenter = this.Controls[i] as ILayoutPresenter;

                    if (presenter != null)
                    {
                        if (presenter.IsActive)
                        {
                            return presenter.LayoutList.ActiveElement;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Registered only during a drag. Escape ends the drag without applying it: resizing is
        /// cleared before the last bar is redrawn, and the filter removes itself. Returning false
        /// lets every message, Escape included, continue to its target.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {            
            if (m.Msg == NativeMethods.WM_KEYDOWN && (int)m.WParam == (int)Keys.Escape)
            {
                this.resizing = false;
                this.DrawSplitBar();
                this.Cursor = Cursors.Arrow;
                Application.RemoveMessageFilter(this);
            }

            return false;
        }

        #endregion

        #region ITabbedDocument Members

        /// <summary>
        /// Rebuilt on every read of Documents.
        /// </summary>
        [Browsable(false)]
        private DockableWindowCollection documents;

        /// <summary>
        /// Counts both documents and tool windows that are in the TabbedDocument state, in child
        /// order.
        /// </summary>
        public DockableWindowCollection Documents
        {
            get
            {
                this.documents = new DockableWindowCollection();

                for (int i = 0; i < this.Controls.Count; i++)
                {
                    IDockable dockable = this.Controls[i] as IDockable;

                    if (dockable != null)
                    {
                        if (dockable.DockType == DockType.Document || 
                            dockable.DockState == DockState.TabbedDocument)
                        {
                            this.documents.Add((IDockable)this.Controls[i]);
                        }
                    }
                }
                return this.documents;
            }
        }

        [Browsable(false)]
        public IDockable ActiveDocument
        {
            // Collects the active window of each document presenter. With several, the first whose
            // control contains focus wins, else the first entry, which may be null; with one it is
            // returned; with none the result is null.
            get
            {
                List<IDockable> activeDocuments = new List<IDockable>();
                
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    if(Controls[i] is DocumentPresenterControl)
                    {
                        activeDocuments.Add(((DocumentPresenterControl)this.Controls[i]).DocumentPresenterElement.LayoutList.ActiveElement);
                    }
                }

                //first, search for focused control
                if (activeDocuments.Count > 1)
                {
                    for (int i = 0; i < activeDocuments.Count; i++)
                    {
                        if (activeDocuments[i] != null && ((Control)activeDocuments[i]).ContainsFocus)
                        {
                            return activeDocuments[i];
                        }
                    }

                    return activeDocuments[0];
                }
                if (activeDocuments.Count == 1)
                {
                    return activeDocuments[0];
                }

                return null;
            }

            // Activates the window only when it is in this tree and not already the active tab of
            // its group.
            set
            {
                BinaryNode<LayoutList> node = FindDockable(value, this.rootNode);

                if (node != null && node.Value.ActiveElement != value)
                {
                    value.Activate();
                }
            }
        }

        /// <summary>
        /// Makes a window a tab of the main document group, creating that group at the root if
        /// needed. A window coming from a floating site is detached there afterwards, and that
        /// site's host is disposed when it held only this window or nothing. A LayoutList is docked
        /// at the root with Fill and skips the veto.
        /// </summary>
        public void SetDocument(IDockable window)
        {
            if (window is LayoutList)
            {
                this.SetLayoutList((LayoutList)window, null, DockPosition.Fill);

                if (this.manager is DockingManager)
                {
                    ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, window.DockState, window));
                }
                return;
            }

            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.TabbedDocument, window.DockState, window)))
                {
                    return;
                }
            }

            this.SuspendLayout();
            DockSite oldContainer = null;
            
            if (window.DockingSite != null && window.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite) 
            {
                oldContainer = window.DockingSite as DockSite;
            }

            BinaryNode<LayoutList> node = FindDockable(window, this.rootNode);
            // Only this tree is searched, so a window from a floating site gives a null node and
            // the detach here does nothing.
            this.Detach(node, window, true);

            if (this.manager is DockingManager && node != null)
            {
                ((DockingManager)this.manager).PerformLayoutList(node.Value);
            }

            window.DockPosition = DockPosition.Fill;
            this.SetController(window, DockState.TabbedDocument);

            if (this.rootDocumentNode == null)
            {
                this.rootDocumentNode = Attach(window, this.rootNode);
                this.rootDocumentNode.Value.DockState = DockState.TabbedDocument;
                this.rootDocumentNode.Value.ActiveElement = window;
                this.documentLinkedList.AddFirst(this.rootDocumentNode);
            }
            else
            {
                Control control = window as Control;

                if (control != null && !this.Contains(control))
                {
                    this.Controls.Add(control);
                }

                this.rootDocumentNode.Value.Add(window);
                this.rootDocumentNode.Value.ActiveElement = window;
            }

            if (oldContainer != null)
            {
                SiteComplexity tempComplexity = oldContainer.GetSiteComplexity();

                // Plain means the floating site held just this one window, so the whole site can
                // go.
                if ((tempComplexity == SiteComplexity.Empty || tempComplexity == SiteComplexity.Plain) &&
                    oldContainer.Host != null)
                {
                    oldContainer.Host.Dispose();
                }
                else
                {
                    BinaryNode<LayoutList> tempNode = oldContainer.FindDockable(window, oldContainer.rootNode);
                    oldContainer.Detach(tempNode, window, false);
                    oldContainer.PerformLayout();
                }
            }
            this.ResumeLayout();
            
            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, window.DockState, window));
            }
        }

        /// <summary>
        /// Closes a window that sits in a document group, after its Closing event allows it.
        /// Documents are removed with events and then get Closed; tool windows are only hidden, and
        /// Hide raises Closing again itself. Windows outside document groups are not touched.
        /// </summary>
        public void CloseDocument(IDockable window)
        {
            CancelEventArgs closingArgs = new CancelEventArgs();
            ISupportDockingInternal controller = window as ISupportDockingInternal;

            if (controller != null)
            {
                controller.RaiseClosing(window, closingArgs);

                if (closingArgs.Cancel)
                {
                    return;
                }
            }
            

            BinaryNode<LayoutList> node = null;
            if (window is LayoutList)
            {
                node = this.FindLayoutList((LayoutList)window, this.rootNode);
            }
            else
            {
                node = this.FindDockable(window, this.rootNode);
            }

            if (node != null)
            {
                if (node.Value.DockState == DockState.TabbedDocument)
                {
                    if (window.DockType == DockType.Document)
                    {
                        this.Remove(window);
                        
                        if (controller != null)
                        {
                            controller.RaiseClosed(window, new EventArgs());
                        }
                    }
                    else if (window.DockType == DockType.ToolWindow)
                    {
                        this.Hide(window);
                    }
                }
            }
        }

        /// <summary>
        /// Closes every document with no exception.
        /// </summary>
        public void CloseAllDocuments()
        {
            this.CloseAllDocuments(null);            
        }

        /// <summary>
        /// Closes every document, then optionally tears down the main document group: its presenter
        /// is disposed, the group list is cleared and the node leaves the tree, so
        /// TdiContainerVisible reads false afterwards.
        /// </summary>
        public void CloseAllDocuments(bool removeDocumentContainer)
        {
            this.CloseAllDocuments(null);

            if (removeDocumentContainer)
            {
                if (this.rootDocumentNode != null && this.rootDocumentNode.Parent != null)
                {
                    if (this.rootDocumentNode.Value.LayoutPresenter != null)
                    {
                        this.Controls.Remove((Control)rootDocumentNode.Value.LayoutPresenter);
                        ((Control)rootDocumentNode.Value.LayoutPresenter).Dispose();
                        rootDocumentNode.Value.LayoutPresenter = null;
                    }

                    this.documentLinkedList.Clear();

                    this.rootDocumentNode.Dettach();
                    this.rootDocumentNode = null;
                }

                this.PerformLayout();
            }
        }

        /// <summary>
        /// Walks child controls by index, closing documents in document groups after their Closing
        /// event allows it and hiding tool windows there. The excluded window is then moved into
        /// the main group and made its active tab.
        /// </summary>
        public void CloseAllDocuments(IDockable excludeWindow)
        {
            this.SuspendLayout();

            for (int i = 0; i < this.Controls.Count; i++)
            {
                IDockable window = this.Controls[i] as IDockable;

                if (window != null)
                {
                    if (excludeWindow == window)
                    {
                        continue;
                    }

                    BinaryNode<LayoutList> node = null;

                    if (window is LayoutList)
                    {
                        node = FindLayoutList((LayoutList)window, this.rootNode);
                    }
                    else
                    {
                        node = FindDockable(window, this.rootNode);
                    }

                    if (node != null && node.Value.DockState == DockState.TabbedDocument)
                    {
                        if (window.DockType == DockType.Document)
                        {
                            bool canClose = true;

                            ISupportDockingInternal controller = window as ISupportDockingInternal;

                            if (controller != null)
                            {
                                CancelEventArgs closingArgs = new CancelEventArgs();
                                controller.RaiseClosing(window, closingArgs);                                
                                canClose = !closingArgs.Cancel;
                            }

                            if(canClose)
                            {
                                if (this.Remove(window, true))
                                {
                                    // A successful Remove takes the control out of Controls, which
                                    // shifts the later children down one place, so the index steps
                                    // back to avoid skipping one.
                                    i--;
                                }

                                if (controller != null)
                                {
                                    controller.RaiseClosed(window, new EventArgs());
                                }
                            }
                        }
                        else if (window.DockType == DockType.ToolWindow)
                        {
                            this.Hide(window);
                        }
                    }
                }
            }

            if (excludeWindow != null)
            {
                this.MoveToRootTabGroup(excludeWindow);

                BinaryNode<LayoutList> node = null;
                if (excludeWindow is LayoutList)
                {
                    node = this.FindLayoutList((LayoutList)excludeWindow, this.rootNode);
                }
                else
                {
                    node = this.FindDockable(excludeWindow, this.rootNode);
                }

                if (node != null)
                {
                    node.Value.ActiveElement = excludeWindow;
                }
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Moves a tab into a new document group below its current group. The window must be
        /// TabbedDocument in a group with more than one window. Its position is set to Bottom only
        /// for the Attach call and then restored, and the new group follows the old one in the
        /// group list.
        /// </summary>
        public bool NewHorizontalTabGroup(IDockable window)
        {
            BinaryNode<LayoutList> node = this.FindDockable(window, this.rootNode);

            if ((node != null && node.Value.Count == 1) || window.DockState != DockState.TabbedDocument)
            {
                return false;
            }

            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.TabbedDocument, window.DockState, window)))
                {
                    return false;
                }
            }

            this.SuspendLayout();
            this.Detach(node, window, true);

            DockPosition oldPosition = window.DockPosition;

            // Bottom makes Attach stack the new group under the old one with a Vertical split.
            window.DockPosition = DockPosition.Bottom;
            this.SetController(window, DockState.TabbedDocument);

            BinaryNode<LayoutList> windowNode = this.Attach(window, node);
            LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

            if (linkNode != null)
            {
                this.documentLinkedList.AddAfter(linkNode, windowNode);
            }

            window.DockPosition = oldPosition;
            windowNode.Value.DockState = DockState.TabbedDocument;
            windowNode.Value.ActiveElement = window;
            this.ResumeLayout();

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, window.DockState, window));
            }
            return true;
        }

        /// <summary>
        /// Same as NewHorizontalTabGroup, but Right makes Attach place the new group beside the old
        /// one.
        /// </summary>
        public bool NewVerticalTabGroup(IDockable window)
        {
            BinaryNode<LayoutList> node = this.FindDockable(window, this.rootNode);

            if ((node != null && node.Value.Count == 1) || window.DockState != DockState.TabbedDocument)
            {
                return false;
            }

            if (this.manager is DockingManager)
            {
                if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.TabbedDocument, window.DockState, window)))
                {
                    return false;
                }
            }

            this.SuspendLayout();
            this.Detach(node, window, true);

            DockPosition oldPosition = window.DockPosition;

            window.DockPosition = DockPosition.Right;
            this.SetController(window, DockState.TabbedDocument);

            BinaryNode<LayoutList> windowNode = this.Attach(window, node);
            LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

            if (linkNode != null)
            {
                this.documentLinkedList.AddAfter(linkNode, windowNode);
            }

            window.DockPosition = oldPosition;
            windowNode.Value.DockState = DockState.TabbedDocument;
            windowNode.Value.ActiveElement = window;
            
            this.ResumeLayout();

            if (this.manager is DockingManager)
            {
                ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, window.DockState, window));
            }

            return true;
        }        

        /// <summary>
        /// Moves a tab to the group before its own in the group list. The control stays in
        /// Controls; the window becomes the active tab there. If its old group was the main group
        /// and is now empty, ResetRootDocumentNode drops it and promotes the target group.
        /// </summary>
        public void MoveToPreviousTabGroup(IDockable window)
        {
            BinaryNode<LayoutList> node = this.FindDockable(window, this.rootNode);

            if (node != null)
            {
                LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);
                
                if (linkNode != null)
                {
                    linkNode = linkNode.Previous;
                }

                if (linkNode != null)
                {
                    if (this.manager is DockingManager)
                    {
                        if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.TabbedDocument, window.DockState, window)))
                        {
                            return;
                        }
                    }

                    this.SuspendLayout();
                    this.Detach(node, window, false);                   

                    linkNode.Value.Value.Add(window);
                    linkNode.Value.Value.ActiveElement = window;
                    this.ResetRootDocumentNode(linkNode.Value);
                    this.ResumeLayout();

                    if (this.manager is DockingManager)
                    {
                        ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, window.DockState, window));
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of MoveToPreviousTabGroup using the next group in the list.
        /// </summary>
        public void MoveToNextTabGroup(IDockable window)
        {
            BinaryNode<LayoutList> node = this.FindDockable(window, this.rootNode);

            if (node != null)
            {
                LinkedListNode<BinaryNode<LayoutList>> linkNode = this.documentLinkedList.Find(node);

                if (linkNode != null)
                {
                    linkNode = linkNode.Next;
                }

                if (linkNode != null)
                {
                    if (this.manager is DockingManager)
                    {
                        if (!((DockingManager)this.manager).OnStateChanging(window, new DockingChangingEventArgs(DockState.TabbedDocument, window.DockState, window)))
                        {
                            return;
                        }
                    }

                    this.SuspendLayout();
                    this.Detach(node, window, false);

                    linkNode.Value.Value.Add(window);
                    linkNode.Value.Value.ActiveElement = window;
                    this.ResetRootDocumentNode(linkNode.Value);
                    this.ResumeLayout();

                    if (this.manager is DockingManager)
                    {
                        ((DockingManager)this.manager).OnStateChanged(window, new DockingChangedEventArgs(window.DockState, window.DockState, window));
                    }
                }
            }
        }

        /// <summary>
        /// Removes a window only when it is TabbedDocument, with the manager events of Remove but
        /// without the Closing and Closed events that CloseDocument raises.
        /// </summary>
        public void RemoveDocument(IDockable window)
        {
            if (window.DockState == DockState.TabbedDocument)
            {
                this.Remove(window);
            }
        }

        #endregion
    }
}
