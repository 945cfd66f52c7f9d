// Stand-in for the Telerik element framework's RadControl: a WinForms control hosting a RootRadElement tree, laying it out,
// painting it, routing the mouse to its elements and applying the theme; only the members the docking files call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public class RadControl : Control, ISupportInitialize
    {
        private RootRadElement rootElement;
        private string themeName;
        private bool layoutDirty = true;
        private bool inLayout;
        private RadElement pressed;
        private Point lastDown;
        private List<RadElement> hovered = new List<RadElement>();

        static RadControl()
        {
            Application.AddMessageFilter(new MouseActivateFilter());
        }

        public RadControl()
        {
            // No double buffering: Mono's double buffers crash in their finalizers once the display is gone.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            this.rootElement = new RootRadElement();
            this.rootElement.tree = new ComponentElementTree(this);
            this.InitializeRootElement(this.rootElement);
            this.CreateChildItems(this.rootElement);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RootRadElement RootElement
        {
            get { return this.rootElement; }
        }

        // The registered theme whose styles the elements get; null, empty or unknown leaves "ControlDefault" alone.
        public string ThemeName
        {
            get { return this.themeName; }
            set
            {
                this.themeName = value;
                this.ApplyTheme(this.rootElement);
            }
        }

        public virtual string ThemeClassName { get; set; }

        public virtual void BeginInit()
        {
        }

        public virtual void EndInit()
        {
            this.LayoutRoot();
        }

        protected virtual bool GetUseNewLayout()
        {
            return true;
        }

        protected virtual void InitializeRootElement(RootRadElement rootElement)
        {
        }

        protected virtual void CreateChildItems(RadElement parent)
        {
        }

        #region Theme

        internal void ApplyTheme(RadElement element)
        {
            ThemeResolutionService.ApplyTheme(element, this.themeName);
        }

        internal void ApplyConditionalStyles(RadElement element, string propertyName)
        {
            ThemeResolutionService.ApplyConditionalStyles(element, this.themeName, propertyName);
        }

        #endregion

        #region Layout and painting

        internal void InvalidateLayout()
        {
            this.layoutDirty = true;
            this.Invalidate();
        }

        internal void EnsureLayout()
        {
            if (this.layoutDirty)
            {
                this.LayoutRoot();
            }
        }

        // Two passes: the second one sees the sizes that the first one gave to the children.
        internal void LayoutRoot()
        {
            if (this.inLayout)
            {
                return;
            }
            this.inLayout = true;
            try
            {
                Rectangle client = new Rectangle(Point.Empty, this.ClientSize);
                this.rootElement.SetBounds(client);
                this.rootElement.SetBounds(client);
                this.layoutDirty = false;
            }
            finally
            {
                this.inLayout = false;
            }
            this.Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            this.LayoutRoot();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.LayoutRoot();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.EnsureLayout();
            this.rootElement.PaintTree(e.Graphics, Point.Empty, new Rectangle(Point.Empty, this.ClientSize));
            e.Graphics.ResetClip();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.rootElement.DisposeTree();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Mouse

        // The deepest element that handles the mouse under the point; while a button is held outside every element,
        // the outermost such element around the pressed one.
        private RadElement GetTarget(Point point)
        {
            List<RadElement> path = this.GetPath(point);
            for (int i = path.Count - 1; i >= 0; i--)
            {
                if (path[i].HandlesMouse)
                {
                    return path[i];
                }
            }
            RadElement target = null;
            for (RadElement element = this.pressed; element != null; element = element.Parent)
            {
                if (element.HandlesMouse)
                {
                    target = element;
                }
            }
            return target;
        }

        // The visible elements under the point, from the root down to the topmost deepest one.
        private List<RadElement> GetPath(Point point)
        {
            this.EnsureLayout();
            List<RadElement> path = new List<RadElement>();
            RadElement element = this.rootElement;
            Point origin = Point.Empty;
            while (element != null)
            {
                Point location = element.ArrangedLocation;
                Rectangle rect = new Rectangle(origin.X + location.X, origin.Y + location.Y, element.Size.Width, element.Size.Height);
                if (element.Visibility != ElementVisibility.Visible || !rect.Contains(point))
                {
                    break;
                }
                path.Add(element);
                origin = rect.Location;
                RadElement next = null;
                for (int i = element.Children.Count - 1; i >= 0 && next == null; i--)
                {
                    RadElement child = element.Children[i];
                    Point childLocation = child.ArrangedLocation;
                    if (child.Visibility == ElementVisibility.Visible &&
                        new Rectangle(origin.X + childLocation.X, origin.Y + childLocation.Y, child.Size.Width, child.Size.Height).Contains(point))
                    {
                        next = child;
                    }
                }
                element = next;
            }
            return path;
        }

        private void UpdateHover(Point point)
        {
            List<RadElement> path = point.X < 0 ? new List<RadElement>() : this.GetPath(point);
            List<RadElement> old = this.hovered;
            this.hovered = path;
            foreach (RadElement element in old)
            {
                if (!path.Contains(element))
                {
                    element.SetValue(RadElement.IsMouseOverProperty, false);
                }
            }
            foreach (RadElement element in path)
            {
                element.SetValue(RadElement.IsMouseOverProperty, true);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.UpdateHover(this.ClientRectangle.Contains(e.Location) ? e.Location : new Point(-1, -1));
            RadElement target = this.GetTarget(e.Location);
            if (target != null)
            {
                target.OnMouseMove(e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.UpdateHover(new Point(-1, -1));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.lastDown = e.Location;
            this.UpdateHover(e.Location);
            this.pressed = this.GetTarget(e.Location);
            RadElement target = this.pressed;
            if (target == null)
            {
                return;
            }
            target.SetValue(RadElement.IsMouseDownProperty, true);
            target.OnMousePressed(e);
            target.OnMouseDown(e);
            RadItem item = target as RadItem;
            if (item != null && item.ClickMode == ClickMode.Press && e.Button == MouseButtons.Left)
            {
                item.CallClick();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            RadElement target = this.GetTarget(e.Location);
            RadElement wasPressed = this.pressed;
            this.pressed = null;
            if (wasPressed != null)
            {
                wasPressed.SetValue(RadElement.IsMouseDownProperty, false);
                wasPressed.OnMouseReleased();
            }
            if (target == null)
            {
                return;
            }
            target.OnMouseUp(e);
            RadItem item = target as RadItem;
            if (item != null && item == wasPressed && item.ClickMode == ClickMode.Release && e.Button == MouseButtons.Left)
            {
                item.CallClick();
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            RadElement target = this.GetTarget(this.lastDown);
            if (target != null)
            {
                target.OnDoubleClick(e);
            }
        }

        #endregion
    }
}
