// Stand-in for the Telerik element framework's RadElement, RadItem and RootRadElement (element tree, property values,
// layout, painting and mouse state): only the members the docking files call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Layouts;

namespace Telerik.WinControls
{
    public class RadElement
    {
        public static RadProperty IsMouseOverProperty = RadProperty.Register("IsMouseOver", typeof(bool), typeof(RadElement),
            new RadElementPropertyMetadata(false, ElementPropertyOptions.AffectsDisplay));

        public static RadProperty IsMouseDownProperty = RadProperty.Register("IsMouseDown", typeof(bool), typeof(RadElement),
            new RadElementPropertyMetadata(false, ElementPropertyOptions.AffectsDisplay));

        private ChildCollection children;
        private RadElement parent;
        private Dictionary<RadProperty, object> values = new Dictionary<RadProperty, object>();
        private string className;
        private RadAutoSizeMode autoSizeMode = RadAutoSizeMode.WrapAroundChildren;
        private ElementVisibility visibility = ElementVisibility.Visible;
        private Rectangle bounds;
        private Padding margin;
        private ContentAlignment alignment = ContentAlignment.TopLeft;
        private Size minSize;
        private Color foreColor;
        private Color backColor;
        private Font font;
        private bool enabled = true;
        private int layoutSuspended;
        internal ComponentElementTree tree;

        public RadElement()
        {
            this.children = new ChildCollection(this);
            this.InitializeFields();
            this.CreateChildElements();
        }

        #region Tree

        public IList<RadElement> Children
        {
            get { return this.children; }
        }

        public RadElement Parent
        {
            get { return this.parent; }
        }

        public ComponentElementTree ElementTree
        {
            get
            {
                RadElement element = this;
                while (element.parent != null)
                {
                    element = element.parent;
                }
                return element.tree;
            }
        }

        public bool DesignMode
        {
            get
            {
                ComponentElementTree elementTree = this.ElementTree;
                return elementTree != null && elementTree.Control.Site != null && elementTree.Control.Site.DesignMode;
            }
        }

        /// <summary>
        /// This stub ignores the options argument: it always lists the children in order and leaves
        /// out collapsed ones. Telerik's GetChildren uses the options to choose the order and which
        /// children to return.
        /// </summary>
        public IEnumerable<RadElement> GetChildren(ChildrenListOptions options)
        {
            foreach (RadElement child in this.children)
            {
                if (child.visibility != ElementVisibility.Collapsed)
                {
                    yield return child;
                }
            }
        }

        internal RadControl Owner
        {
            get
            {
                ComponentElementTree elementTree = this.ElementTree;
                return elementTree == null ? null : elementTree.Control as RadControl;
            }
        }

        private class ChildCollection : Collection<RadElement>
        {
            private RadElement owner;

            public ChildCollection(RadElement owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, RadElement item)
            {
                if (item.parent != null)
                {
                    item.parent.children.Remove(item);
                }
                base.InsertItem(Math.Min(index, this.Count), item);
                item.parent = this.owner;
                RadControl control = this.owner.Owner;
                if (control != null)
                {
                    control.ApplyTheme(item);
                }
                this.owner.InvalidateLayout();
            }

            protected override void RemoveItem(int index)
            {
                RadElement item = this[index];
                base.RemoveItem(index);
                item.parent = null;
                this.owner.InvalidateLayout();
            }

            protected override void ClearItems()
            {
                foreach (RadElement item in this)
                {
                    item.parent = null;
                }
                base.ClearItems();
                this.owner.InvalidateLayout();
            }
        }

        #endregion

        #region Property values

        public object GetValue(RadProperty property)
        {
            object value;
            if (this.values.TryGetValue(property, out value))
            {
                return value;
            }
            return property.Metadata.DefaultValue;
        }

        public void SetValue(RadProperty property, object value)
        {
            if (object.Equals(this.GetValue(property), value))
            {
                return;
            }
            this.values[property] = value;
            this.OnPropertyChanged(new RadPropertyChangedEventArgs(property, value));
            this.Invalidate();
        }

        protected virtual void OnPropertyChanged(RadPropertyChangedEventArgs e)
        {
            RadControl control = this.Owner;
            if (control != null)
            {
                control.ApplyConditionalStyles(this, e.Property.Name);
            }
        }

        public bool IsMouseOver
        {
            get { return (bool)this.GetValue(IsMouseOverProperty); }
        }

        public bool IsMouseDown
        {
            get { return (bool)this.GetValue(IsMouseDownProperty); }
        }

        public string Class
        {
            get { return this.className; }
            set
            {
                this.className = value;
                RadControl control = this.Owner;
                if (control != null)
                {
                    control.ApplyTheme(this);
                }
            }
        }

        public object Tag { get; set; }

        public Color ForeColor
        {
            get
            {
                if (!this.foreColor.IsEmpty)
                {
                    return this.foreColor;
                }
                if (this.parent != null)
                {
                    return this.parent.ForeColor;
                }
                return this.tree != null ? this.tree.Control.ForeColor : SystemColors.ControlText;
            }
            set { this.SetPaintField(ref this.foreColor, value); }
        }

        public Color BackColor
        {
            get { return this.backColor; }
            set { this.SetPaintField(ref this.backColor, value); }
        }

        public Font Font
        {
            get
            {
                if (this.font != null)
                {
                    return this.font;
                }
                if (this.parent != null)
                {
                    return this.parent.Font;
                }
                return this.tree != null ? this.tree.Control.Font : Control.DefaultFont;
            }
            set { this.SetLayoutField(ref this.font, value); }
        }

        public bool Enabled
        {
            get { return this.enabled && (this.parent == null || this.parent.Enabled); }
            set { this.SetPaintField(ref this.enabled, value); }
        }

        #endregion

        #region Layout

        public RadAutoSizeMode AutoSizeMode
        {
            get { return this.autoSizeMode; }
            set { this.SetLayoutField(ref this.autoSizeMode, value); }
        }

        public ElementVisibility Visibility
        {
            get { return this.visibility; }
            set
            {
                if (this.visibility != value)
                {
                    this.visibility = value;
                    this.InvalidateLayout();
                }
            }
        }

        public Rectangle Bounds
        {
            get { return this.bounds; }
        }

        public Size Size
        {
            get { return this.bounds.Size; }
            set { this.SetBounds(new Rectangle(this.bounds.Location, value)); }
        }

        public Point Location
        {
            get { return this.bounds.Location; }
            set { this.SetBounds(new Rectangle(value, this.bounds.Size)); }
        }

        public Padding Margin
        {
            get { return this.margin; }
            set { this.SetLayoutField(ref this.margin, value); }
        }

        public ContentAlignment Alignment
        {
            get { return this.alignment; }
            set { this.SetLayoutField(ref this.alignment, value); }
        }

        public Size MinSize
        {
            get { return this.minSize; }
            set { this.SetLayoutField(ref this.minSize, value); }
        }

        /// <summary>
        /// Here MaxSize is fixed at Size.Empty and cannot be set, unlike Telerik, where MaxSize is
        /// a settable property. GetPreferredSize passes this empty value to CheckSize as the
        /// maximum.
        /// </summary>
        public Size MaxSize
        {
            get { return Size.Empty; }
        }

        /// <summary>
        /// Here AutoSize always returns true and has no setter, unlike Telerik, where AutoSize can
        /// be switched off.
        /// </summary>
        public bool AutoSize
        {
            get { return true; }
        }

        public bool ClipDrawing { get; set; }

        public ILayoutEngine LayoutEngine
        {
            get { return BorderlessLayoutEngine.Instance; }
        }

        // Position in the parent: the alignment inside the parent (when the parent aligns its children), moved by Location.
        internal Point ArrangedLocation
        {
            get
            {
                if (this.parent == null || !this.parent.AlignsChildren)
                {
                    return this.bounds.Location;
                }
                Size area = this.parent.bounds.Size;
                int x = this.margin.Left;
                int y = this.margin.Top;
                switch (this.alignment)
                {
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        x += (area.Width - this.margin.Horizontal - this.bounds.Width) / 2;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        x = area.Width - this.margin.Right - this.bounds.Width;
                        break;
                }
                switch (this.alignment)
                {
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        y += (area.Height - this.margin.Vertical - this.bounds.Height) / 2;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        y = area.Height - this.margin.Bottom - this.bounds.Height;
                        break;
                }
                return new Point(x + this.bounds.X, y + this.bounds.Y);
            }
        }

        internal virtual bool AlignsChildren
        {
            get { return true; }
        }

        // Whether the element asks for all the room its parent offers, even inside a panel that wraps its children.
        internal virtual bool WantsAllRoom
        {
            get { return false; }
        }

        // Whether the element takes all the room its parent gives it.
        internal virtual bool FillsParent
        {
            get { return this.autoSizeMode == RadAutoSizeMode.FitToAvailableSize; }
        }

        public Rectangle BoundingRectangle
        {
            get { return new Rectangle(this.ArrangedLocation, this.bounds.Size); }
        }

        public Rectangle FullBoundingRectangle
        {
            get
            {
                Point location = this.ArrangedLocation;
                return new Rectangle(location.X - this.margin.Left, location.Y - this.margin.Top,
                    this.bounds.Width + this.margin.Horizontal, this.bounds.Height + this.margin.Vertical);
            }
        }

        public Size FullSize
        {
            get { return this.bounds.Size + this.margin.Size; }
        }

        public Rectangle ControlBoundingRectangle
        {
            get { return new Rectangle(this.LocationToControl(), this.bounds.Size); }
        }

        public Point LocationToControl()
        {
            RadControl control = this.Owner;
            if (control != null)
            {
                control.EnsureLayout();
            }
            Point location = Point.Empty;
            for (RadElement element = this; element != null; element = element.parent)
            {
                location.Offset(element.ArrangedLocation);
            }
            return location;
        }

        // A point in the coordinates of the hosting control, to the screen.
        public Point PointToScreen(Point point)
        {
            ComponentElementTree elementTree = this.ElementTree;
            return elementTree == null ? point : elementTree.Control.PointToScreen(point);
        }

        // A screen point, to the coordinates in which BoundingRectangle is given (those of the parent).
        public Point PointFromScreen(Point point)
        {
            ComponentElementTree elementTree = this.ElementTree;
            if (elementTree != null)
            {
                point = elementTree.Control.PointToClient(point);
            }
            if (this.parent != null)
            {
                Point origin = this.parent.LocationToControl();
                point.Offset(-origin.X, -origin.Y);
            }
            return point;
        }

        public void SetBounds(Rectangle bounds)
        {
            this.bounds = new Rectangle(bounds.X, bounds.Y, Math.Max(0, bounds.Width), Math.Max(0, bounds.Height));
            if (this.layoutSuspended == 0)
            {
                this.PerformLayoutCore(this);
            }
        }

        public void SuspendLayout()
        {
            this.layoutSuspended++;
        }

        public void ResumeLayout(bool performLayout)
        {
            this.layoutSuspended--;
            if (performLayout && this.layoutSuspended == 0)
            {
                this.PerformLayout();
            }
        }

        public void PerformLayout()
        {
            RadControl control = this.Owner;
            if (control != null)
            {
                control.LayoutRoot();
            }
            else
            {
                this.PerformLayoutCore(this);
            }
        }

        // Lays the children out inside this element: those that fit to the available size fill it, the others take their
        // preferred size; both are placed by their Alignment and Margin.
        public virtual void PerformLayoutCore(RadElement affectedElement)
        {
            foreach (RadElement child in this.children)
            {
                if (child.visibility == ElementVisibility.Collapsed)
                {
                    continue;
                }
                Size available = new Size(this.bounds.Width - child.margin.Horizontal, this.bounds.Height - child.margin.Vertical);
                Size size = child.FillsParent ? available : child.GetPreferredSize(available);
                child.SetBounds(new Rectangle(0, 0, Math.Min(size.Width, available.Width), Math.Min(size.Height, available.Height)));
            }
        }

        public Size GetPreferredSize(Size proposedSize)
        {
            if (this.visibility == ElementVisibility.Collapsed)
            {
                return Size.Empty;
            }
            return TelerikLayoutEngine.CheckSize(this.GetPreferredSizeCore(proposedSize), this.MaxSize, this.minSize);
        }

        // The element's own content size, grown to hold each child with its margin.
        public virtual Size GetPreferredSizeCore(Size proposedSize)
        {
            Size size = this.MeasureContent();
            foreach (RadElement child in this.GetChildren(ChildrenListOptions.Normal))
            {
                Size childSize = child.GetPreferredSize(proposedSize - child.margin.Size) + child.margin.Size;
                size = new Size(Math.Max(size.Width, childSize.Width), Math.Max(size.Height, childSize.Height));
            }
            return size;
        }

        internal virtual Size MeasureContent()
        {
            return Size.Empty;
        }

        public bool ShouldIgnoreChildSizes()
        {
            return this.autoSizeMode == RadAutoSizeMode.FitToAvailableSize;
        }

        public bool IsFitInSize()
        {
            return this.autoSizeMode == RadAutoSizeMode.FitToAvailableSize;
        }

        internal void InvalidateLayout()
        {
            RadControl control = this.Owner;
            if (control != null)
            {
                control.InvalidateLayout();
            }
        }

        internal void Invalidate()
        {
            RadControl control = this.Owner;
            if (control != null)
            {
                control.Invalidate();
            }
        }

        // Sets a field that the layout depends on.
        internal void SetLayoutField<T>(ref T field, T value)
        {
            field = value;
            this.InvalidateLayout();
        }

        // Sets a field that only the painting depends on.
        internal void SetPaintField<T>(ref T field, T value)
        {
            field = value;
            this.Invalidate();
        }

        private class BorderlessLayoutEngine : ILayoutEngine
        {
            public static readonly BorderlessLayoutEngine Instance = new BorderlessLayoutEngine();

            public Size GetBorderSize()
            {
                return Size.Empty;
            }
        }

        #endregion

        #region Painting

        internal void PaintTree(Graphics g, Point parentOrigin, Rectangle clip)
        {
            if (this.visibility != ElementVisibility.Visible)
            {
                return;
            }
            Point location = this.ArrangedLocation;
            Rectangle rect = new Rectangle(parentOrigin.X + location.X, parentOrigin.Y + location.Y, this.bounds.Width, this.bounds.Height);
            Rectangle visible = Rectangle.Intersect(clip, rect);
            if (visible.Width <= 0 || visible.Height <= 0)
            {
                return;
            }
            g.SetClip(visible);
            this.PaintElement(g, rect);
            foreach (RadElement child in this.children)
            {
                child.PaintTree(g, rect.Location, visible);
            }
        }

        internal virtual void PaintElement(Graphics g, Rectangle rect)
        {
        }

        internal void FillBackColor(Graphics g, Rectangle rect)
        {
            if (this.BackColor.A > 0)
            {
                using (SolidBrush brush = new SolidBrush(this.BackColor))
                {
                    g.FillRectangle(brush, rect);
                }
            }
        }

        internal static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color color, TextFormatFlags align)
        {
            if (!string.IsNullOrEmpty(text))
            {
                TextRenderer.DrawText(g, text, font, rect, color,
                    align | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }

        #endregion

        #region Mouse

        // Whether the hosting control routes mouse events to this element (items do; primitives and panels don't).
        internal virtual bool HandlesMouse
        {
            get { return false; }
        }

        public event MouseEventHandler MouseDown;

        public event MouseEventHandler MouseUp;

        public event MouseEventHandler MouseMove;

        protected internal virtual void OnMouseDown(MouseEventArgs e)
        {
            if (this.MouseDown != null)
            {
                this.MouseDown(this, e);
            }
        }

        protected internal virtual void OnMouseUp(MouseEventArgs e)
        {
            if (this.MouseUp != null)
            {
                this.MouseUp(this, e);
            }
        }

        protected internal virtual void OnMouseMove(MouseEventArgs e)
        {
            if (this.MouseMove != null)
            {
                this.MouseMove(this, e);
            }
        }

        protected internal virtual void OnDoubleClick(EventArgs e)
        {
        }

        // A mouse button is pressed on this element: called before OnMouseDown, which subclasses may override without calling the base.
        internal virtual void OnMousePressed(MouseEventArgs e)
        {
        }

        // The mouse button that was pressed on this element is up again (wherever the mouse is).
        internal virtual void OnMouseReleased()
        {
        }

        #endregion

        #region Lifetime

        protected virtual void InitializeFields()
        {
        }

        protected virtual void CreateChildElements()
        {
        }

        protected virtual void DisposeManagedResources()
        {
        }

        internal void DisposeTree()
        {
            foreach (RadElement child in new List<RadElement>(this.children))
            {
                child.DisposeTree();
            }
            this.DisposeManagedResources();
        }

        #endregion
    }

    public class ComponentElementTree
    {
        private Control control;

        internal ComponentElementTree(Control control)
        {
            this.control = control;
        }

        public Control Control
        {
            get { return this.control; }
        }
    }

    public interface ILayoutEngine
    {
        Size GetBorderSize();
    }

    public class RootRadElement : RadElement
    {
    }

    public class RadItem : RadElement
    {
        private string text = string.Empty;

        protected RadItem()
        {
        }

        public event EventHandler Click;

        public event EventHandler TextChanged;

        public virtual string Text
        {
            get { return this.text; }
            set
            {
                value = value ?? string.Empty;
                if (this.text != value)
                {
                    this.text = value;
                    this.InvalidateLayout();
                    if (this.TextChanged != null)
                    {
                        this.TextChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public ClickMode ClickMode { get; set; }

        public string ToolTipText { get; set; }

        public string AccessibleDescription { get; set; }

        public string AccessibleName { get; set; }

        public AccessibleRole AccessibleRole { get; set; }

        internal override bool HandlesMouse
        {
            get { return true; }
        }

        internal virtual void CallClick()
        {
            if (this.Enabled && this.Click != null)
            {
                this.Click(this, EventArgs.Empty);
            }
        }
    }
}
