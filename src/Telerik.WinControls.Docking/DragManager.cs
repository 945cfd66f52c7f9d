/*
 * A generic drag engine that docking code extends. BeginDrag captures an image of the dragged
 * item, records the start mouse position and rectangle, captures the mouse and installs this
 * object as an application message filter. From then on PreFilterMessage routes mouse moves to
 * Drag, left-button release to EndDrag, and right or middle buttons, context-menu and cancel-mode
 * messages to CancelDrag. Escape goes to ProcessDialogKey and Ctrl to ProcessCmdKey. A drag
 * becomes real only once the cursor leaves the system drag threshold. After that each move offsets
 * the start rectangle by the mouse delta and shows it in the style chosen by dockingHintsType.
 * ResetDragging tears all of this down and always clears the dragging flag.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telerik.WinControls.Docking.Assistance;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// All drag state lives in instance fields, so one instance handles one drag at a time. A
    /// BeginDrag for a different item while one is active cancels instead of starting.
    /// </summary>
    public class DragManager : IMessageFilter, IDragManager, IDisposable
    {
        /// <summary>
        /// Chooses how the drag and shim rectangles are drawn. Reversible styles paint directly on
        /// the screen; translucent styles move helper windows.
        /// </summary>
        protected DockingHintsType dockingHintsType = DockingHintsType.TranslucentGhostRectangle;

        /// <summary>
        /// Ghost window showing the dragged image; the OutlineForm getter creates it on first
        /// access. The shim window below marks the drop location.
        /// </summary>
        private RadShimControl outlineForm;
        private RadShimControl shimForm;
        /// <summary>
        /// Created only by the three-argument BeginDrag and disposed in ResetDragging.
        /// </summary>
        private Cursor dragCursor;
        /// <summary>
        /// isDragging runs from BeginDrag until reset. isRealDrag turns on once the movement
        /// threshold is passed, or at once for an immediate drag.
        /// </summary>
        private bool isDragging;
        protected bool isRealDrag;
        protected Bitmap draggedInstanceImage;
        protected IDraggable draggedInstance;

        /// <summary>
        /// Start point, start rectangle, the rectangle drawn last (needed to erase reversible
        /// frames) and the rectangle drawn now, all in screen coordinates.
        /// </summary>
        private Point initialMousePosition = Point.Empty;
        protected Rectangle initialDragRectangle = Rectangle.Empty;
        protected Rectangle previousDragRectangle = Rectangle.Empty;
        protected Rectangle currentDragRectangle = Rectangle.Empty;

        private bool filterMode;
        /// <summary>
        /// Supplies the opacity of the helper windows when set.
        /// </summary>
        private DockingManager manager;

        public DragManager()
        {
        }

        internal DockingManager DockManager
        {
            get { return this.manager; }
            set { this.manager = value; }
        }

        /// <summary>
        /// Makes the currently active window the owner of the helper window through GWL_HWNDPARENT,
        /// so it stays above that window.
        /// </summary>
        protected virtual void AddOwnedForm(System.Windows.Forms.Control owned)
        {
            IntPtr ptrActive = UnsafeNativeMethods.GetActiveWindow();
            UnsafeNativeMethods.SetWindowLong(new HandleRef(this, owned.Handle), NativeMethods.GWL_HWNDPARENT, new HandleRef(this, ptrActive));
        }

        /// <summary>
        /// The window is made once per drag. Its opacity comes from the manager unless the dragged
        /// dockable's default presenter is a DocumentPresenterControl. The background image is
        /// swapped only when a different one is passed.
        /// </summary>
        protected virtual void InitializeOutlineForm(Bitmap image)
        {
            if (outlineForm == null)
            {
                this.outlineForm = TelerikHelper.CreateOutlineForm1(image);

                IDockable dockable = this.draggedInstance as IDockable;
                DocumentPresenterControl mdiPresenter = dockable != null ? dockable.DefaultPresenter as DocumentPresenterControl : null;

                if(this.manager != null && mdiPresenter == null)
                    this.outlineForm.Opacity = this.manager.DragDockOpacity;

                AddOwnedForm(this.outlineForm);
            }

            if (image != null && this.outlineForm.BackgroundImage != image)
                this.outlineForm.BackgroundImage = image;
        }

        /// <summary>
        /// Reversible styles invert screen pixels, so drawing the same rectangle twice erases it.
        /// Translucent styles move the outline window, skipping the call when it already covers the
        /// rectangle and is visible.
        /// </summary>
        protected virtual void DisplayDragRectangle(Rectangle rectangle)
        {
            switch (dockingHintsType)
            {
                case DockingHintsType.HalftoneFrame:
                    TelerikPaintHelper.DrawWindowMoveFrame(rectangle);
                    break;
                case DockingHintsType.ReversibleFrame:
                    TelerikPaintHelper.DrawReversibleFrame(rectangle);
                    break;
                case DockingHintsType.ReversibleRectangle:
                    TelerikPaintHelper.FillReversibleRectangle(rectangle);
                    break;
                case DockingHintsType.TranslucentColorRectangle:
                case DockingHintsType.TranslucentGhostRectangle:
                    if ((rectangle == this.OutlineForm.RectangleToScreen(this.OutlineForm.ClientRectangle)) && this.OutlineForm.Visible)
                    {
                        return;
                    }
                    SafeNativeMethods.SetWindowPos(new HandleRef(this, this.OutlineForm.Handle), NativeMethods.HWND_TOP, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_SHOWWINDOW);
                    if (!this.OutlineForm.Visible)
                    {
                        this.OutlineForm.Visible = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Redraws the previous rectangle to invert it away. Translucent styles need no erase
        /// because the next display moves the window.
        /// </summary>
        protected virtual void ClearDragRectangle()
        {
            switch (dockingHintsType)
            {
                case DockingHintsType.HalftoneFrame:
                    TelerikPaintHelper.DrawWindowMoveFrame(this.previousDragRectangle);
                    break;
                case DockingHintsType.ReversibleFrame:
                    TelerikPaintHelper.DrawReversibleFrame(this.previousDragRectangle);
                    break;
                case DockingHintsType.ReversibleRectangle:
                    TelerikPaintHelper.FillReversibleRectangle(this.previousDragRectangle);
                    break;
            }
        }

        /// <summary>
        /// Same lazy setup as the outline window, but with no image.
        /// </summary>
        protected virtual void InitializeShimForm()
        {
            if (shimForm == null)
            {
                this.shimForm = TelerikHelper.CreateOutlineForm1(null);

                IDockable dockable = this.draggedInstance as IDockable;
                DocumentPresenterControl mdiPresenter = dockable != null ? dockable.DefaultPresenter as DocumentPresenterControl : null;

                if (this.manager != null && mdiPresenter == null)
                    this.shimForm.Opacity = this.manager.DragDockOpacity;

                AddOwnedForm(this.shimForm);
            }
        }

        /// <summary>
        /// Only the translucent styles show a shim; with the other hint types this does nothing.
        /// </summary>
        protected virtual void DrawShimFrame(Rectangle rectangle)
        {
            if ((this.dockingHintsType == DockingHintsType.TranslucentGhostRectangle || this.dockingHintsType == DockingHintsType.TranslucentColorRectangle))
            {
                if ((rectangle == this.ShimForm.RectangleToScreen(this.ShimForm.ClientRectangle)) && this.ShimForm.Visible)
                {
                    return;
                }

                SafeNativeMethods.SetWindowPos(new HandleRef(this, this.ShimForm.Handle), NativeMethods.HWND_TOP, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_FRAMECHANGED | NativeMethods.SWP_SHOWWINDOW);
                if (!this.ShimForm.Visible)
                {
                    this.ShimForm.Visible = true;
                }
            }
        }

        /// <summary>
        /// Hides the shim window without moving or sizing it, and only if it already exists, so it
        /// never creates one.
        /// </summary>
        protected virtual void ClearShimFrame()
        {
            if (shimForm != null && shimForm.Visible)
            {
                SafeNativeMethods.SetWindowPos(new HandleRef(this, this.ShimForm.Handle), NativeMethods.HWND_TOP, shimForm.Left, shimForm.Top, shimForm.Width, shimForm.Height, NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOMOVE | NativeMethods.SWP_HIDEWINDOW | NativeMethods.SWP_DEFERERASE);
                this.shimForm.Visible = false;
            }
        }

        /// <summary>
        /// Base drags ignore Ctrl; subclasses override this to react to it.
        /// </summary>
        protected virtual bool ProcessCmdKey(ref int message, Keys keyData)
        {
            return false;
        }

        /// <summary>
        /// Escape cancels the drag, and the result is always false, so the key message still passes
        /// on.
        /// </summary>
        protected virtual bool ProcessDialogKey(ref int message, Keys keyData)
        {
            switch (message)
            {
                case NativeMethods.WM_KEYDOWN:
                case NativeMethods.WM_SYSKEYDOWN:
                    if (keyData == Keys.Escape)
                    {
                        CancelDrag();
                        return false;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Offsets the start rectangle by the mouse delta plus one pixel on each axis. For example,
        /// start rect (100,50,200,150), start mouse (120,60) and mouse (150,40) give deltas 30 and
        /// -20, an offset of 31 and -19, and a rectangle at (131,31).
        /// </summary>
        protected virtual Rectangle CalculateDragRectangle(Point mousePosition)
        {
            Rectangle result = this.initialDragRectangle;
            int deltaV = mousePosition.Y - this.initialMousePosition.Y;
            int deltaH = mousePosition.X - this.initialMousePosition.X;

            result.Offset(deltaH + 1, deltaV + 1);

            this.currentDragRectangle = result;
            return result;
        }

        /// <summary>
        /// The finally block clears isDragging even if a cleanup step throws, so later messages are
        /// no longer treated as a drag.
        /// </summary>
        protected virtual void ResetDragging()
        {
            try
            {
                this.ClearDragRectangle();
                this.ClearShimFrame();

                // The dragged item is notified before the reference to it is cleared below.
                if (this.DraggedInstance != null)
                    this.DraggedInstance.OnDragEnded();

                if (this.draggedInstance is Control)
                {
                    ((Control)this.draggedInstance).Cursor = Cursors.Default;
                }

                this.isRealDrag = false;

                if (this.outlineForm != null)
                {
                    this.OutlineForm.Dispose();
                    this.OutlineForm = null;
                }

                if (this.draggedInstanceImage != null)
                    this.draggedInstanceImage.Dispose();

                this.draggedInstanceImage = null;

                Control control = this.draggedInstance as Control;
                if (control != null)
                {
                    control.Capture = false;
                    control.Cursor = Cursors.Default;
                    // Restores visibility of a control hidden during the drag, unless it is
                    // disposed.
                    if (!control.IsDisposed && !control.Visible)
                        control.Visible = true;
                }
                if (this.dragCursor != null)
                {
                    this.dragCursor.Dispose();
                    this.dragCursor = null;
                }
                this.draggedInstance = null;
                // Removing the filter stops message routing; BeginDrag adds it again for the next
                // drag.
                Application.RemoveMessageFilter(this);
            }
            finally
            {
                this.isDragging = false;
            }
        }

        /// <summary>
        /// Once true, the flag stays true until reset. The threshold is inclusive: with a drag size
        /// of 4 by 4, moving 3 pixels across and 4 down already counts.
        /// </summary>
        protected virtual bool IsRealDrag(Point mousePosition)
        {
            if (!isRealDrag)
                isRealDrag = Math.Abs(mousePosition.X - initialMousePosition.X) >= SystemInformation.DragSize.Width ||
                    Math.Abs(mousePosition.Y - initialMousePosition.Y) >= SystemInformation.DragSize.Height;

            return isRealDrag;
        }

        /// <summary>
        /// Reading the property creates the window if needed, so every display call guarantees one
        /// exists. Reset assigns null after disposing it.
        /// </summary>
        protected RadShimControl OutlineForm
        {
            get
            {
                this.InitializeOutlineForm(this.draggedInstanceImage);
                return outlineForm;
            }
            set
            {
                outlineForm = value;
            }
        }

        protected RadShimControl ShimForm
        {
            get
            {
                this.InitializeShimForm();
                return shimForm;
            }
            set
            {
                shimForm = value;
            }
        }

        /// <summary>
        /// The base value is false unless assigned, and while it is false the filter passes every
        /// message through untouched.
        /// </summary>
        protected virtual bool ShouldEnterFilterMode
        {
            get
            {
                return this.filterMode;
            }
            set
            {
                this.filterMode = value;
            }
        }

        #region IDragManager Members
        /// <summary>
        /// A drag started here waits for the movement threshold.
        /// </summary>
        public virtual void BeginDrag(Point mousePosition, IDraggable draggedInstance, ILayoutPresenter presenter)
        {
            BeginDrag(mousePosition, draggedInstance, presenter, false);
        }

        /// <summary>
        /// With a presenter, the image is a bitmap of the presenter site control and the start
        /// rectangle comes from the presenter's control bounds. Without one, the dragged control
        /// itself is captured and its DragableFrame is used.
        /// </summary>
        public void BeginDrag(Point mousePosition, IDraggable draggedInstance, ILayoutPresenter presenter, bool immediateDrag)
        {
            if (this.draggedInstance != null && this.draggedInstance != draggedInstance)
            {
                this.CancelDrag();
                return;
            }

            this.draggedInstance = draggedInstance;

            Control control = null;
            if (presenter != null)
            {
                control = presenter.LayoutPresenterSite as Control;

                if (this.draggedInstanceImage != null)
                    this.draggedInstanceImage.Dispose();

                this.draggedInstanceImage = null;

                RadElement presenterElement = presenter as RadElement;

                if (presenterElement == null && presenter is RadControl)
                {
                    presenterElement = ((RadControl)presenter).RootElement;
                }

                Rectangle presenterBounds = presenterElement.ElementTree.Control.Bounds;

                // When the presenter's bounds reach past the site control's right or bottom edge,
                // the width or height is recomputed from the difference of those edges before
                // capture.
                if (presenterBounds.Right > control.Bounds.Right)
                    presenterBounds.Width = presenterBounds.Right - control.Bounds.Right;

                if (presenterBounds.Bottom > control.Bounds.Bottom)
                    presenterBounds.Height = presenterBounds.Bottom - control.Bounds.Bottom;
               
                this.draggedInstanceImage = TelerikPaintHelper.GetControlBmp(control, presenterBounds);

                // The active element, if it has a non-zero size, is captured separately and
                // painted into the presenter's client area of the image.
                Control selectedControl = presenter.LayoutList.ActiveElement as Control;

                if (selectedControl != null)
                {
                    Bitmap presenterImage = selectedControl.Size.Width > 0 && selectedControl.Size.Height > 0 ?
                                                                    TelerikPaintHelper.GetControlBmp(selectedControl) : null;

                    Graphics graphics = Graphics.FromImage(this.draggedInstanceImage);
                    graphics.DrawImageUnscaled(this.draggedInstanceImage, 0, 0);
                    if (presenterImage != null)
                    {
                        graphics.DrawImageUnscaled(presenterImage, presenter.PresenterClientRectangle);
                        presenterImage.Dispose();
                    }

                    graphics.Save();
                    graphics.Dispose();
                }
            }
            else
            {
                control = draggedInstance as Control;
                this.draggedInstanceImage = TelerikPaintHelper.GetControlBmp(control);
            }

            // The ghost window is only prepared for the ghost style and when there is a control to
            // capture.
            if (this.dockingHintsType == DockingHintsType.TranslucentGhostRectangle && control != null)
                InitializeOutlineForm(this.draggedInstanceImage);

            this.isDragging = true;
            this.isRealDrag = immediateDrag;

            this.initialMousePosition = mousePosition;
            if (presenter != null)
            {
                RadElement presenterElement = presenter as RadElement;

                if (presenterElement == null && presenter is RadControl)
                {
                    presenterElement = ((RadControl)presenter).RootElement;
                }

                // Converted to screen coordinates so it matches mouse positions from the filter.
                this.initialDragRectangle = (presenter.LayoutPresenterSite as Control).RectangleToScreen(presenterElement.ElementTree.Control.Bounds);
            }
            else
            {
                initialDragRectangle = this.DraggedInstance.DragableFrame;
            }

            // Starting previous equal to initial makes Drag skip erasing on its first real move,
            // since nothing has been drawn yet.
            this.previousDragRectangle = initialDragRectangle;
            this.currentDragRectangle = initialDragRectangle;

            DraggedInstance.OnDragBegan();

            // Capture keeps mouse messages coming while the cursor leaves the control.
            if (control != null)
            {
                control.Capture = true;
            }

            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// This overload captures no image and starts from an empty rectangle. It also sets a drag
        /// cursor from a resource. Any failure resets the state and rethrows.
        /// </summary>
        public void BeginDrag(Point mousePosition, IDraggable draggedInstance, bool immediateDrag)
        {
            try
            {
                if (this.draggedInstance != null && this.draggedInstance != draggedInstance)
                {
                    this.CancelDrag();
                    return;
                }

                this.draggedInstance = draggedInstance;

                Control control = draggedInstance as Control;

                if (this.dockingHintsType == DockingHintsType.TranslucentGhostRectangle && control != null)
                    InitializeOutlineForm(this.draggedInstanceImage);

                this.isDragging = true;
                this.isRealDrag = immediateDrag;

                this.initialMousePosition = mousePosition;
                this.initialDragRectangle = Rectangle.Empty;

                this.previousDragRectangle = initialDragRectangle;
                this.currentDragRectangle = initialDragRectangle;

                DraggedInstance.OnDragBegan();
                if (control != null)
                {
                    control.Capture = true;
                    this.dragCursor = new Cursor(new MemoryStream(Telerik.WinControls.Docking.Resource.DocumentValid));
                    control.Cursor = this.dragCursor;
                }
                Application.AddMessageFilter(this);
            }
            catch
            {
                ResetDragging();
                throw;
            }
        }

        public virtual void CancelDrag()
        {
            this.ResetDragging();
        }

        /// <summary>
        /// Erase, recompute, draw, remember: the remembered rectangle is what the next erase
        /// inverts.
        /// </summary>
        public virtual void Drag(Point mousePosition)
        {
            if (!isRealDrag)
                IsRealDrag(mousePosition);

            if (isRealDrag)
            {
                if (this.initialDragRectangle != this.previousDragRectangle)
                    this.ClearDragRectangle();

                CalculateDragRectangle(mousePosition);

                DisplayDragRectangle(currentDragRectangle);

                this.previousDragRectangle = currentDragRectangle;
            }
        }

        /// <summary>
        /// Only a click that never became a real drag is reset here; real drops are left to
        /// subclasses.
        /// </summary>
        public virtual void EndDrag(Point mousePosition)
        {
            if (!this.IsRealDrag(mousePosition))
            {
                this.ResetDragging();
            }
        }

        public virtual bool Dragging
        {
            get { return isDragging; }
        }

        public IDraggable DraggedInstance
        {
            get
            {
                return this.draggedInstance;
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Frees the image and both helper windows. It does not touch a drag in progress or the
        /// message filter.
        /// </summary>
        public virtual void Dispose()
        {
            if (draggedInstanceImage != null)
                draggedInstanceImage.Dispose();

            draggedInstanceImage = null;

            if (outlineForm != null)
            {
                outlineForm.Dispose();
                outlineForm = null;
            }

            if (shimForm != null)
            {
                shimForm.Dispose();
                shimForm = null;
            }
        }
        #endregion

        #region IMessageFilter Members

        /// <summary>
        /// Returning true swallows the message. False lets it reach its window.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message msg)
        {
            if (!this.ShouldEnterFilterMode)
                return false;

            int message = msg.Msg;
            int wParam = (int)msg.WParam;
            Keys keyData = (Keys)wParam;

            // While a drag runs, key-down and key-up messages are swallowed, including Ctrl.
            // Escape cancels the drag and still passes through. Other keyboard messages in the
            // range pass through.
            if ((message >= NativeMethods.WM_KEYFIRST) && (message <= NativeMethods.WM_KEYLAST))
            {
                if (!this.Dragging)
                    return false;

                switch (message)
                {
                    case NativeMethods.WM_KEYDOWN:
                    case NativeMethods.WM_SYSKEYDOWN:
                        if (keyData == Keys.ControlKey)
                        {
                            this.ProcessCmdKey(ref message, keyData);
                            break;
                        }
                        if (keyData == Keys.Escape)
                        {
                            this.ProcessDialogKey(ref message, keyData);
                            return false;
                        }
                        break;

                    case NativeMethods.WM_KEYUP:
                    case NativeMethods.WM_SYSKEYUP:
                    case NativeMethods.WM_KEYLAST:
                        if (keyData == Keys.ControlKey)
                            this.ProcessCmdKey(ref message, keyData);
                        break;

                    default:
                        return false;
                }

                return true;
            }
            // Left-button presses and double clicks pass through untouched.
            if ((message >= NativeMethods.WM_MOUSEFIRST) && (message <= 0x20A))
            {
                switch (message)
                {
                    case NativeMethods.WM_NCLBUTTONDBLCLK:
                    case NativeMethods.WM_NCRBUTTONDBLCLK:
                    case NativeMethods.WM_LBUTTONDOWN:
                    case NativeMethods.WM_LBUTTONDBLCLK:
                        break;

                    // Moves are driven from the live cursor position, not the message coordinates,
                    // and are swallowed while dragging.
                    case NativeMethods.WM_MOVE:
                    case NativeMethods.WM_MOUSEMOVE:
                        if (this.Dragging)
                        {
                            this.Drag(Control.MousePosition);
                            return true;
                        }

                        break;

                    // Release ends the drag, and the message still reaches its window.
                    case NativeMethods.WM_LBUTTONUP:
                    case NativeMethods.WM_NCLBUTTONUP:
                        if (this.Dragging)
                        {
                            this.EndDrag(Control.MousePosition);
                            return false;
                        }
                        break;

                    // Any right or middle button message during a drag cancels it.
                    case NativeMethods.WM_NCRBUTTONDOWN:
                    case NativeMethods.WM_NCRBUTTONUP:
                    case NativeMethods.WM_NCMBUTTONDOWN:
                    case NativeMethods.WM_NCMBUTTONUP:
                    case NativeMethods.WM_RBUTTONDOWN:
                    case NativeMethods.WM_RBUTTONUP:
                        if (this.Dragging)
                        {
                            this.CancelDrag();
                            return false;
                        }
                        break;
                }
            }
            switch (message)
            {
                case NativeMethods.WM_CANCELMODE:
                case NativeMethods.WM_CONTEXTMENU:
                    if (this.Dragging)
                    {
                        CancelDrag();
                        return false;
                    }
                    break;
                // A wParam of 2 cancels a running drag. A wParam of 0 calls EndDrag without
                // checking Dragging.
                case NativeMethods.WM_NCHITTEST:
                    if (wParam == 2 && this.Dragging)
                    {
                        CancelDrag();
                        return false;
                    }
                    else if (wParam == 0)
                    {
                        EndDrag(Control.MousePosition);
                        return false;
                    }
                    break;
            }
            return false;
        }

        #endregion
    }
}
