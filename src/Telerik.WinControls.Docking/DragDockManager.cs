/*
 * Runs drag-and-dock for dockable windows on top of the generic drag engine in DragManager. Each
 * mouse move during a real drag builds a fresh DockLayoutInfo, keeps it and the one before as the
 * current and previous targets, drives the docking guides (or, for tabbed documents, a valid or
 * invalid cursor), and shows a shim frame at the suggested dock rectangle. On release, EndDrag
 * either shows a drop context menu, floats the item into a new floating site, or docks it at the
 * suggested position, and then calls ResetDragging. Holding Ctrl switches AllowDocking and
 * EnableDockingGuides off for the drag. ResetDragging restores both from the snapshots taken
 * before the drag.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using Telerik.WinControls.Docking.Assistance;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Also sits behind IDragDockManager, whose queries (dock target under the cursor, whether the
    /// cursor is over a docking area or the primary site) are answered from the state this class
    /// keeps while dragging.
    /// </summary>
    internal class DragDockManager : DragManager, IDragDockManager
    {
        /// <summary>
        /// Snapshots of the dock manager's AllowDocking and EnableDockingGuides. They are taken in
        /// the constructor and again in InitializeOutlineForm while no drag runs. Ctrl release and
        /// ResetDragging write them back.
        /// </summary>
        private bool prevAllowDock;
        private bool prevGuides;
        private IDockManager dockManager;
        
        private DockingGuidesManager dockingGuidesManager;

        /// <summary>
        /// Set only when the dragged instance is a FloatContainer. Drag hides it during a real
        /// drag, and ResetDragging shows it again and clears the field.
        /// </summary>
        private FloatContainer floating;
        /// <summary>
        /// Last non-null suggested dock bounds, returned again by CalculateDockRectangle when it
        /// gets null info.
        /// </summary>
        private Rectangle currentDockRectangle = Rectangle.Empty;
        /// <summary>
        /// Layout info from the latest Drag move; the next field holds the one from the move
        /// before. Comparing them decides whether guides are hidden and the shim redrawn.
        /// </summary>
        private DockLayoutInfo defaultDockTarget;
        private DockLayoutInfo previousDockTarget;
        /// <summary>
        /// Set to true when a tabbed document hovers over a DocumentPresenterControl and to false
        /// over any other target. EndDrag reads it to decide whether a drop context menu appears.
        /// </summary>
        bool activateContextMenu;
        /// <summary>
        /// Both cursors are built lazily from resource bytes on first use and are disposed in
        /// Dispose.
        /// </summary>
        private Cursor documentValidCursor;
        private Cursor documentInvalidCursor;

        /// <summary>
        /// DockManager and the guides manager get the argument cast to DockingManager, so any other
        /// IDockManager leaves them null. The initial snapshots serve as the restore values if a
        /// drag ends before InitializeOutlineForm retakes them.
        /// </summary>
        public DragDockManager(IDockManager dockingManager)
        {
            this.dockManager = dockingManager;
            this.DockManager = dockingManager as DockingManager;
            this.dockingGuidesManager = new DockingGuidesManager(dockingManager as DockingManager, this);
            this.prevAllowDock = dockManager.AllowDocking;
            this.prevGuides = dockManager.EnableDockingGuides;
        }

        #region Auxiliary Methods

        /// <summary>
        /// Drag always passes fresh non-null info, so the stored rectangle follows the latest
        /// suggestion, which may itself be empty.
        /// </summary>
        protected virtual Rectangle CalculateDockRectangle(DockLayoutInfo info)
        {
            if (info != null)
                this.currentDockRectangle = info.SugestedDockPositionScreenBounds;

            return this.currentDockRectangle;
        }

        /// <summary>
        /// Base cleanup runs first: it clears frames, restores the dragged control, clears
        /// draggedInstance and removes the message filter. Only then is the floating window brought
        /// back, the guides hidden and the Ctrl-modified flags restored.
        /// </summary>
        protected override void ResetDragging()
        {
            base.ResetDragging();
            if (floating != null && !floating.IsDisposed)
            {
                // Puts the floating window where the ghost last was, on top without activation. A
                // floating window dropped without docking therefore lands at the last drag
                // position.
                SafeNativeMethods.SetWindowPos(new HandleRef(this, floating.Handle), NativeMethods.HWND_TOP, currentDragRectangle.Left, currentDragRectangle.Top,
                                            currentDragRectangle.Width, currentDragRectangle.Height, NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_SHOWWINDOW);
                if (!floating.Visible)
                    floating.Visible = true;

                floating.Activate();
            }

            floating = null;
            dockingGuidesManager.HideDockingGuides(DockingGuidesType.HostAndTargetGuides);
            this.dockManager.AllowDocking = this.prevAllowDock;
            this.dockManager.EnableDockingGuides = this.prevGuides;
        }

        protected override void InitializeOutlineForm(Bitmap image)
        {
            // BeginDrag calls it before the drag runs: Ctrl's restore gives back what the host has set by then
            if (!this.Dragging)
            {
                this.prevAllowDock = this.dockManager.AllowDocking;
                this.prevGuides = this.dockManager.EnableDockingGuides;
            }
            base.InitializeOutlineForm(image);
        }

        #endregion

        /// <summary>
        /// Base Dispose frees the drag image and both helper windows. This adds the two lazily made
        /// cursors and the guides manager.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (floating != null)
                floating = null;
            if (documentValidCursor != null)
                documentValidCursor.Dispose();
            if (documentInvalidCursor != null)
                documentInvalidCursor.Dispose();
            dockingGuidesManager.Dispose();
        }

        /// <summary>
        /// Ctrl down turns docking and guides off and hides any guides, so EndDrag skips its
        /// docking branch while Ctrl is held. Ctrl up writes back the values snapshotted before the
        /// drag. The return value is not used by PreFilterMessage, which swallows these key
        /// messages anyway.
        /// </summary>
        protected override bool ProcessCmdKey(ref int message, Keys keyData)
        {
            switch (message)
            {
                case NativeMethods.WM_KEYDOWN:
                case NativeMethods.WM_SYSKEYDOWN:
                    if (keyData == Keys.ControlKey)
                    {
                        this.dockManager.EnableDockingGuides = false;
                        this.dockManager.AllowDocking = false;
                        this.DockingGuidesManager.HideDockingGuides(DockingGuidesType.HostAndTargetGuides);
                        return true;
                    }
                    break;
                case NativeMethods.WM_KEYUP:
                case NativeMethods.WM_SYSKEYUP:
                // WM_KEYLAST is grouped with the key-up messages and so also counts as a Ctrl
                // release.
                case NativeMethods.WM_KEYLAST:
                    if (keyData == Keys.ControlKey)
                    {
                        this.dockManager.AllowDocking = prevAllowDock;
                        this.dockManager.EnableDockingGuides = prevGuides;
                        return true;
                    }
                    break;
                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Filtering depends only on having a dock manager that is not in design mode. Values
        /// assigned to the setter are dropped.
        /// </summary>
        protected override bool ShouldEnterFilterMode
        {
            get
            {
                return (this.dockManager != null && !this.dockManager.IsDesignMode);
            }
            set
            {
                
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal DockingGuidesManager DockingGuidesManager
        {
            get
            {
                return this.dockingGuidesManager;
            }
            set
            {
                this.dockingGuidesManager = value;
            }
        }

        public DockLayoutInfo DefaultDockTarget
        {
            get { return this.defaultDockTarget; }
            internal set { this.defaultDockTarget = value; }
        }

        public DockLayoutInfo PreviousDockTarget
        {
            get { return this.previousDockTarget; }
            internal set { this.previousDockTarget = value; }
        }

        /// <summary>
        /// Null before the first move, or when the latest info lies over a service area while the
        /// guides report the Default position.
        /// </summary>
        internal IDockTarget DockTargetUnderCursor
        {
            get
            {
                if (DefaultDockTarget != null)
                {
                    if (DefaultDockTarget.IsOverServiceArea && this.DockingGuidesManager.GetDockingPosition() == DockPosition.Default)
                        return null;

                    return DefaultDockTarget.DockTarget;
                }
                
                return null;
            }
        }

        /// <summary>
        /// Forwards to the guides manager, reading an empty string when it is absent.
        /// </summary>
        internal string ThemeName
        {
            get
            {
                if (this.dockingGuidesManager == null)
                    return string.Empty;

                return this.dockingGuidesManager.ThemeName;
            }
            set
            {
                if (this.dockingGuidesManager != null)
                    this.dockingGuidesManager.ThemeName = value;
            }
        }

        #region DragManager Overrides
        /// <summary>
        /// Only an IDockable that already has a docking site can be dragged. Anything else is
        /// cancelled before the base class captures images or installs the message filter. The
        /// floating reference is set after the base call, once the drag state exists.
        /// </summary>
        public override void BeginDrag(Point mousePosition, IDraggable draggedInstance, ILayoutPresenter presenter)
        {
            if (!(draggedInstance is IDockable) || (draggedInstance as IDockable).DockingSite == null)
            {
                this.CancelDrag();
                return;
            }

            base.BeginDrag(mousePosition, draggedInstance, presenter);
            try
            {
                floating = draggedInstance as FloatContainer;
            }
            catch
            {
                ResetDragging();
                throw;
            }
        }

        /// <summary>
        /// The base call moves the ghost and decides whether the threshold has been passed. Nothing
        /// below runs for a plain click.
        /// </summary>
        public override void Drag(Point mousePosition)
        {
            DockingGuidesInfo dockingGuidesInfo = null;
            base.Drag(mousePosition);
             if (isRealDrag)
             {
                 // The real floating window is hidden so only the ghost follows the cursor.
                 if (floating != null && floating.Visible)
                     floating.Visible = false;

                 Rectangle dockRectangle = Rectangle.Empty;
                 DockLayoutInfo info = new DockLayoutInfo(dockManager);

                 // Rotating the targets before the guides run lets the code below compare this
                 // move with the one before.
                 this.PreviousDockTarget = this.DefaultDockTarget;                 
                 this.DefaultDockTarget = info;

                // Tabbed documents accept only a DocumentPresenterControl target. Over one they
                // get the valid cursor and target guides; anywhere else they get the invalid
                // cursor and no guides. Every other dragged item goes through the guides manager's
                // own processing.
                if (this.dockManager.EnableDockingGuides)
                {
                    dockingGuidesInfo = this.DockingGuidesManager.DockingGuidesInfo;
                    IDockable dockableInstance = draggedInstance as IDockable;

                    if (dockableInstance != null)
                    {
                        if (dockableInstance.DockState == DockState.TabbedDocument)
                        {
                            if (this.DefaultDockTarget != null && this.DefaultDockTarget.DockTarget != null && this.DefaultDockTarget.DockTarget is DocumentPresenterControl)
                            {
                                Control dragControl = dockableInstance as Control;

                                if (dragControl != null)
                                {
                                    if (this.documentValidCursor == null)
                                        this.documentValidCursor = new Cursor(new MemoryStream(global::Telerik.WinControls.Docking.Resource.DocumentValid));
                                    dragControl.Cursor = this.documentValidCursor;
                                    this.activateContextMenu = true;
                                }

                                DockingGuidesManager.InitializeDockingGuides();
                                // A non-zero comparison means the target changed since the last
                                // move, so the old guides are hidden before target guides are
                                // shown for the new one.
                                if (this.DefaultDockTarget.CompareTo(this.PreviousDockTarget) != 0)
                                    this.DockingGuidesManager.HideDockingGuides(DockingGuidesType.HostAndTargetGuides);

                                if (!this.dockingGuidesManager.IsDisplayingGuides(DockingGuidesType.TargetGuides))
                                    this.DockingGuidesManager.ShowDockingGuides(DockingGuidesType.TargetGuides);
                            }
                            else
                            {
                                Control dragControl = dockableInstance as Control;

                                if (dragControl != null)
                                {
                                    if (this.documentInvalidCursor == null)
                                        this.documentInvalidCursor = new Cursor(new MemoryStream(global::Telerik.WinControls.Docking.Resource.DocumentInvalid));
                                    dragControl.Cursor = this.documentInvalidCursor;
                                    this.activateContextMenu = false;
                                }
                                this.DockingGuidesManager.HideDockingGuides(DockingGuidesType.HostAndTargetGuides);
                            }
                        }
                        else
                        {
                            this.dockingGuidesManager.ProcessDockingGuides();
                        }
                    }
                    else
                    {
                        this.dockingGuidesManager.ProcessDockingGuides();
                    }
                 }

                // With guides off, dockingGuidesInfo stays null and the shim is cleared. Otherwise
                // the shim is redrawn only when the target is not the dragged item itself and
                // either the suggested position changed or the shim is hidden. For example, moving
                // inside one target that keeps suggesting Left leaves the shim alone, while
                // switching to Right moves it.
                dockRectangle = this.CalculateDockRectangle(info);

                if (dockingGuidesInfo == null)
                    this.ClearShimFrame();
                else if (info.DockTarget != this.DraggedInstance &&
                    ((this.PreviousDockTarget != null && info.SugestedDockPosition != this.PreviousDockTarget.SugestedDockPosition) || !this.ShimForm.Visible))
                {
                    if (!dockRectangle.IsEmpty)
                        DrawShimFrame(dockRectangle);
                }
            }
        }

        /// <summary>
        /// If the drag never passed the threshold, the base already reset and cleared isRealDrag,
        /// so nothing below runs.
        /// </summary>
        public override void EndDrag(Point mousePosition)
        {
            base.EndDrag(mousePosition);

            IDockingSite floatedSite = null;
            if (isRealDrag)
            {
                IDockable dragInstance = this.DraggedInstance as IDockable;

                // The drop uses layout info computed at release, not the one stored by the last
                // Drag.
                DockLayoutInfo info = new DockLayoutInfo(dockManager);
                    
                DockingGuidesInfo dockingGuidesInfo = dockingGuidesManager.DockingGuidesInfo;
                // Floating is attempted when nothing is under the cursor at the Default position,
                // or when guides are on but report nothing.
                if ((info.DockTarget == null && info.SugestedDockPosition == DockPosition.Default) ||
                    ((this.dockManager.EnableDockingGuides && dockingGuidesInfo == null)))
                {
                    // Items that cannot be floated (no site, already a float container, floating
                    // disallowed, or a tabbed document) get at most a drop context menu at the
                    // cursor. The drag then ends with no layout change.
                    if (dragInstance.DockingSite == null || dragInstance is FloatContainer 
                        || !this.dockManager.AllowFloating || dragInstance.DockState == DockState.TabbedDocument)
                    {
                        if (this.activateContextMenu)
                        {
                            if (dragInstance is DockWindow)
                            {
                                ((DockWindow)dragInstance).DockContextMenu.TdiContextMenuMode = TdiContextMenuMode.DropContext;
                                ((DockWindow)dragInstance).DockContextMenu.Show(Control.MousePosition);
                            }
                            else
                            {
                                DockContextMenu cm = new DockContextMenu(dragInstance);
                                cm.TdiContextMenuMode = TdiContextMenuMode.DropContext;
                                cm.Show(Control.MousePosition); 
                            }
                        }
                        this.ResetDragging();
                        return;
                    }

                    // The new floating site is placed at the drop point with an empty size. The
                    // item is removed from its old site and docked Left in the new one, then laid
                    // out.
                    floatedSite = this.dockManager.CreateFloatingSite(dragInstance, new Point(mousePosition.X, mousePosition.Y), new Size());

                    if (floatedSite != null)
                    {
                        ((DockSite)dragInstance.DockingSite).Remove(dragInstance, false);
                        floatedSite.SetDock(dragInstance, DockPosition.Left);
                        ((DockSite)floatedSite).PerformLayout();
                    }

                    this.ResetDragging();
                    return;
                }
                    
                    // Docking needs AllowDocking, which Ctrl may have switched off, plus either a
                    // target that accepts the item or a non-Default suggested position.
                    if (this.dockManager.AllowDocking)
                    {
                        if ((info.DockTarget != null && info.DockTarget.IsDropAllowed(dragInstance)) || info.SugestedDockPosition != DockPosition.Default)
                        {
                            if (dragInstance != null)
                            {
                                // Dropping a layout onto its own list ends the drag with no
                                // change.
                                if (info.DockTarget != null && dragInstance == info.DockTarget.LayoutList)
                                {
                                    this.ResetDragging();
                                    return;
                                }

                                FloatContainer floatDraggedInstance = dragInstance as FloatContainer;
                                bool dropableFloat = false;
                                BinaryNode<LayoutList> node = null;

                                // A float container hands back either a single dockable, which
                                // then becomes the item to dock, or a binary node of layout lists.
                                // The node case moves the whole floating subtree as one piece.
                                if (floatDraggedInstance != null)
                                {
                                    object returnedInstance = floatDraggedInstance.GetDraggedDockableInstance();
                                    IDockable draggableInstance = returnedInstance as IDockable;
                                    node = returnedInstance as BinaryNode<LayoutList>;
                                    if (draggableInstance != null)
                                    {
                                        dragInstance = draggableInstance;
                                    }
                                    else if (node != null)
                                    {
                                        dropableFloat = true;
                                    }
                                }

                                // The float's site stays suspended while its content is moved out,
                                // and is resumed just before the container is disposed.
                                if (floatDraggedInstance != null)
                                {                                    
                                    ((DockSite)floatDraggedInstance.DockingSite).SuspendLayout();
                                }

                                // Only a non-Default position docks. A target in the same site
                                // docks through that site, a target in another site docks through
                                // that target's DockingManager, and no target docks against the
                                // dock manager and its primary site. With the Default position,
                                // even an accepting target gets no SetDock call here.
                                if (info.SugestedDockPosition != DockPosition.Default)
                                {
                                    if (info.DockTarget != null)
                                    {
                                        if (dropableFloat)
                                        {
                                            ((DockSite)info.DockTarget.DockingSite).SetDock(node, info.DockTarget.LayoutList, info.SugestedDockPosition);
                                        }
                                        else if (info.DockTarget.DockingSite == dragInstance.DockingSite)
                                            info.DockTarget.DockingSite.SetDock(dragInstance, info.DockTarget.LayoutList, info.SugestedDockPosition);
                                        else
                                            ((DockingManager)info.DockTarget.DockManager).SetDock(dragInstance, info.DockTarget.DockingSite, info.DockTarget.LayoutList, info.SugestedDockPosition);
                                    }
                                    else if (info.DockTarget == null)
                                    {
                                        if (dropableFloat)
                                            ((DockSite)this.dockManager.PrimarySite).SetDock(node, info.SugestedDockPosition);
                                        else
                                            this.dockManager.SetDock(dragInstance, info.SugestedDockPosition);
                                    }
                                    	
                                    dropableFloat = false;
                                }

                                if (floatDraggedInstance != null)
                                {
                                    ((DockSite)floatDraggedInstance.DockingSite).ResumeLayout();

                                    // The float container is disposed whenever this branch is
                                    // reached.
                                    floatDraggedInstance.Dispose();
                                }
                            }

                        }


                    }
                    // Every real drop that gets past the floating check ends here.
                    this.ResetDragging();
            }
        }
        #endregion
        #region Auxiliary Methods
        /// <summary>
        /// Only sites that report the point as a docking area and are visible, enabled Controls
        /// qualify. An empty result comes back as null, not as an empty list.
        /// </summary>
        internal virtual List<IDockingSite> GetValidDockSites(Point mousePosition)
        {
            List<IDockingSite> dockSites = new List<IDockingSite>();
            // from top-most to bottom-most site
            for (int i = dockManager.DockingSites.Count - 1; i >= 0; i--)
            {
                if (dockManager.DockingSites[i].IsOverDockingArea(mousePosition))
                {
                    Control dockSite = dockManager.DockingSites[i] as Control;

                    // dont' add invisible or disabled sites
                    if (dockSite != null && dockSite.Visible && dockSite.Enabled)
                        dockSites.Add(dockManager.DockingSites[i]);
                }
            }
            return dockSites.Count > 0 ? dockSites : null;
        }
        /// <summary>
        /// The valid-site list only gates the search. The site returned is the first IDockingSite
        /// ancestor of the window under the point, which is not checked against that list.
        /// </summary>
        internal virtual IDockingSite GetDefaultDockSite(Point mousePosition)
        {
            List<IDockingSite> siteList = GetValidDockSites(mousePosition);
            if (siteList != null)
            {
                IntPtr hWnd = UnsafeNativeMethods.WindowFromPoint(mousePosition.X, mousePosition.Y);
                Control c = Control.FromChildHandle(hWnd);
                if (c != null)
                {
                    while (c != null)
                    {
                        if (c is IDockingSite)
                            return c as IDockingSite;

                        c = c.Parent;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks up from the window under the point to the first enabled, undisposed control whose
        /// screen rectangle contains the point. A dock target is returned directly. A dockable is
        /// mapped to the presenter of its node in its site's tree. Null comes back when the match
        /// is the dragged layout's own presenter or a dockable inside it, so an item is never a
        /// target for itself.
        /// </summary>
        internal virtual IDockTarget GetDefaultDockTarget(Point mousePosition)
        {
            
                IntPtr hWnd = UnsafeNativeMethods.WindowFromPoint(mousePosition.X, mousePosition.Y);
                Control c = Control.FromChildHandle(hWnd);

                while (c != null)
                {
                    Rectangle rect = c.RectangleToScreen(c.ClientRectangle);
                    if (c.Enabled && !c.IsDisposed && !c.Disposing && rect.Contains(mousePosition))
                    {
                        LayoutList draggedInstance = this.DraggedInstance as LayoutList;

                        if (c is IDockTarget)
                        {
                            if (draggedInstance != null && draggedInstance.LayoutPresenter == c)
                                return null;
                            return c as IDockTarget;
                        }
                        else if (c is IDockable)
                        {
                            if (draggedInstance != null && draggedInstance.Contains(c as IDockable))
                                return null;


                            BinaryNode<LayoutList> node = (((c as IDockable).DockingSite as DockSite)).FindDockable((c as IDockable), ((c as IDockable).DockingSite as DockSite).RootNode);
                            if (node != null)
                            {
                                    return node.Value.LayoutPresenter as IDockTarget;
                            }
                        }
                    }

                    c = c.Parent;
                }
            
            return null;
        }
        #endregion

        /// <summary>
        /// Uses the live cursor position rather than a passed point, so it reflects the moment of
        /// the call.
        /// </summary>
        public virtual bool IsOverDockingArea()
        {
            IDockingSite dockSite = GetDefaultDockSite(Control.MousePosition);
            if (dockSite != null)
                return true;
            return false;
        }

        public virtual bool IsOverPrimarySite()
        {
            IDockingSite dockSite = GetDefaultDockSite(Control.MousePosition);
            if (dockSite != null && dockSite == this.dockManager.PrimarySite)
                return true;
            return false;
        }
    }
}
