/*
 * Builds and drives the caption bar of a dock presenter: a fill, a border and a layout panel
 * holding the title text plus close, pin and drop-down buttons. Button clicks and double-clicks
 * become docking state requests, sent through the presenter element's layout list to its
 * DockingManager, or a float of that list. Pinned and activated states are registered
 * RadProperties that reject direct writes. They change only through internal helpers that briefly
 * lift a guard flag, and each change is copied to the background and buttons so themes can restyle
 * them. A right-click or the drop-down opens a context menu for the active element.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.Docking
{
    public class DockPresenterCaptionElement : RadItem
    {
        
        private FillPrimitive background;
        private BorderPrimitive border;
        private CaptionLayout layoutPanel;
        private TextPrimitive text;
        private CaptionButton closeButton;
        private CaptionButton pinButton;
        private Telerik.WinControls.UI.RadDropDownButtonElement dropDownButton;
        private IDockable element;
        /// <summary>
        /// Owner whose LayoutList supplies the active element, dock manager and docking site; null
        /// when the parameterless constructor is used.
        /// </summary>
        private DockPresenterElement presenterElement;

        /// <summary>
        /// Default true, so a new caption starts pinned; AffectsDisplay makes a change repaint.
        /// Writes are guarded in OnPropertyChanged.
        /// </summary>
        public static RadProperty PinnedProperty = RadProperty.Register(
            "IsPinned", typeof(bool), typeof(DockPresenterCaptionElement), new RadElementPropertyMetadata(true, ElementPropertyOptions.AffectsDisplay));

        /// <summary>
        /// Default false; changed only through Activate and Deactivate, which lift
        /// protectActivatedProperty for one SetValue.
        /// </summary>
        public static RadProperty ActivatedProperty = RadProperty.Register(
            "Activated", typeof(bool), typeof(DockPresenterCaptionElement), new RadElementPropertyMetadata(false, ElementPropertyOptions.AffectsDisplay));

        /// <summary>
        /// Guard flags read by OnPropertyChanged: while true, any change to the matching property
        /// throws InvalidOperationException.
        /// </summary>
        private bool protectPinnedProperty = true;
        private bool protectActivatedProperty = true;

        /// <summary>
        /// Leaves presenterElement null; ChangeState and the drop-down handler test for that and do
        /// nothing.
        /// </summary>
        public DockPresenterCaptionElement()
        {
        }

        protected override void InitializeFields()
        {
            base.InitializeFields();
            // The caption sizes itself around its children, so its height follows the layout
            // panel.
            this.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
        }

        public DockPresenterCaptionElement(DockPresenterElement presenterElement)
            : base()
        {                   
            this.presenterElement = presenterElement;
        }

        protected override void CreateChildElements()
        {
            base.CreateChildElements();

            // Children are added in paint order: fill at the back, then border, then the layout
            // panel with text and buttons.
            this.background = new FillPrimitive();
            background.AutoSizeMode = RadAutoSizeMode.FitToAvailableSize;
            background.Class = "DockPresenterCaptionFill";
            this.Children.Add(background);

            this.border = new BorderPrimitive();
            border.Class = "DockPresenterCaptionBorder";
            this.Children.Add(border);
            this.layoutPanel = new CaptionLayout();
            layoutPanel.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
            this.Children.Add(layoutPanel);
            this.text = new TextPrimitive();
            this.text.Text = this.Text;
            this.text.Alignment = ContentAlignment.MiddleLeft;
            this.text.Class = "DockPresenterCaptionText";
            this.layoutPanel.Children.Add(text);

            // All three buttons align right inside the layout panel; ClickMode.Release raises
            // Click when the mouse is released over the button.
            this.closeButton = new CaptionButton();
            closeButton.Alignment = ContentAlignment.MiddleRight;
            closeButton.Margin = new Padding(0, 0, 4, 0);
            closeButton.Class = "DockPresenterCaptionButtonClose";
            closeButton.ClickMode = ClickMode.Release;
            closeButton.Click += new EventHandler(closeButton_Click);
            this.layoutPanel.Children.Add(closeButton);

            this.pinButton = new CaptionButton();
            pinButton.Alignment = ContentAlignment.MiddleRight;
            pinButton.Class = "DockPresenterCaptionButtonPin";
            pinButton.ClickMode = ClickMode.Release;
            pinButton.Click += new EventHandler(pinButton_Click);
            this.layoutPanel.Children.Add(pinButton);

            this.dropDownButton = new Telerik.WinControls.UI.RadDropDownButtonElement();
            dropDownButton.Alignment = ContentAlignment.MiddleRight;
            dropDownButton.Margin = new Padding(0, 0, 4, 0);
            dropDownButton.ImageAlignment = ContentAlignment.MiddleRight;
            dropDownButton.ShowArrow = true;
            dropDownButton.Class = "DockPresenterCaptionDropDown";
            dropDownButton.DisplayStyle = DisplayStyle.Image;
            dropDownButton.Text = "";
            // The drop-down reacts on MouseDown rather than Click, so its menu opens as soon as
            // the button is pressed.
            dropDownButton.MouseDown += new MouseEventHandler(dropDownButton_MouseDown);
            this.layoutPanel.Children.Add(dropDownButton);
        }

        /// <summary>
        /// Opens the dock context menu under the drop-down button for the layout list's active
        /// element: a DockWindow supplies its own menu, and any other element gets a newly built
        /// DockContextMenu.
        /// </summary>
        private void dropDownButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.presenterElement != null && this.presenterElement.LayoutList != null)
            {
                DockWindow window = this.presenterElement.LayoutList.ActiveElement as DockWindow;
               
                // Bottom-left corner of the button in control coordinates. For example, a button
                // at (120, 4) that is 16 high gives (120, 20), which is converted to screen
                // coordinates before the menu is shown.
                Point p = this.dropDownButton.ControlBoundingRectangle.Location;           
                p.Y = p.Y + this.dropDownButton.Size.Height;

                if(window != null)
                {
                    window.DockContextMenu.Show(this.PointToScreen(p));
                }
                else
                {
                    DockContextMenu menu = new DockContextMenu(this.presenterElement.LayoutList.ActiveElement);
                    menu.Show(this.PointToScreen(p));
                }
            }            
        }

        /// <summary>
        /// Releasing the right button over the caption shows the same menu as the drop-down, at the
        /// cursor instead of under the button.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.presenterElement.LayoutList != null && (e.Button == MouseButtons.Right))
            {
                DockWindow window = this.presenterElement.LayoutList.ActiveElement as DockWindow;
               
                if (window != null)
                {
                    window.DockContextMenu.Show(this.PointToScreen(e.Location));
                }
                else
                {
                    DockContextMenu menu = new DockContextMenu(this.presenterElement.LayoutList.ActiveElement);
                    menu.Show(this.PointToScreen(e.Location));
                }
            }
        }
        /// <summary>
        /// After base layout, stretches the layout panel to the caption width minus the border's
        /// horizontal width. Its height is its own preferred height minus the border's vertical
        /// width. For example, width 200, preferred height 20 and border widths of 2 and 2 give a
        /// 198 by 18 panel.
        /// </summary>
        public override void PerformLayoutCore(RadElement affectedElement)
        {            
            base.PerformLayoutCore(affectedElement);
            Size preferredSize = this.layoutPanel.GetPreferredSize(this.Size);
            this.layoutPanel.Size = new Size(this.Size.Width - (int)this.border.HorizontalWidth, preferredSize.Height - (int)this.border.VerticalWidth);
        }

        protected override void OnPropertyChanged(RadPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A direct write throws after the value is stored; only SetPinnedStateSafe gets
            // through. The new value goes to the background and both buttons so their styling
            // follows the pinned state.
            if (e.Property == PinnedProperty)
            {
                if (protectPinnedProperty) throw new InvalidOperationException(
                                                "The property IsPinned cannot be set directly");
                this.background.SetValue(PinnedProperty, e.NewValue);
                this.closeButton.IsPinned = (bool)e.NewValue;
                this.pinButton.IsPinned = (bool)e.NewValue;
            }
            else if (e.Property == ActivatedProperty)
            {
                // Same guard for Activated. The value is copied to the background and both
                // buttons, but not to the text or the drop-down.
                if (protectActivatedProperty) throw new InvalidOperationException(
                    "The property Activated can be set only by methods Activate() and Deactivate()");
                this.background.SetValue(ActivatedProperty, e.NewValue);
                this.closeButton.SetValue(ActivatedProperty, e.NewValue);
                this.pinButton.SetValue(ActivatedProperty, e.NewValue);
            }           
        }

        /// <summary>
        /// Builds DockingChangedEventArgs from the requested state, the active element's current
        /// DockState and the layout list, then hands them to the DockingManager's
        /// CallDockingStateChanged. With no presenter or layout list, nothing is sent.
        /// </summary>
        protected virtual void ChangeState(DockState state)
        {
            if (this.presenterElement != null && this.presenterElement.LayoutList != null)
            {
                DockingChangedEventArgs args = new DockingChangedEventArgs(state,
                        this.presenterElement.LayoutList.ActiveElement.DockState,
                        this.presenterElement.LayoutList);
                (this.presenterElement.LayoutList.DockManager as DockingManager).CallDockingStateChanged(presenterElement.LayoutList, args);
            }            
        }

        /// <summary>
        /// A double-click floats the layout list only when the caption is pinned, the manager
        /// allows floating and a docking site exists.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (this.IsPinned && this.presenterElement.LayoutList != null && this.presenterElement.LayoutList.DockManager.AllowFloating &&
                this.presenterElement.LayoutList.DockingSite != null)
            {
                this.presenterElement.LayoutList.DockingSite.Float(this.presenterElement.LayoutList);
            }
        }

        /// <summary>
        /// Toggles pinning. A pinned caption asks for AutoHide if hiding is allowed; an unpinned
        /// one asks for Docked if docking is allowed. The state request goes out first, then the
        /// caption's own pinned flag flips. If the manager forbids the move, neither happens.
        /// </summary>
        internal void pinButton_Click(object sender, EventArgs e)
        {
            if (this.presenterElement.LayoutList == null)
                return;
            if (this.IsPinned)
            {
                if (this.presenterElement.LayoutList.DockManager.AllowHiding)
                {
                    ChangeState(DockState.AutoHide);
                    SetPinnedStateSafe(false);
                }
            }
            else
            {
                if (this.presenterElement.LayoutList.DockManager.AllowDocking)
                {
                    ChangeState(DockState.Docked);
                    SetPinnedStateSafe(true);
                } 
            }
        }

        /// <summary>
        /// Requests Hidden for the active element; the pinned flag is left unchanged.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            ChangeState(DockState.Hidden);
        }

        public bool IsPinned
        {
            get
            {              
                return (bool)this.GetValue(PinnedProperty);
            }
        }
        /// <summary>
        /// The only path that may change IsPinned: it lowers the guard, writes the value (which
        /// runs OnPropertyChanged and its propagation), then raises the guard again.
        /// </summary>
        internal void SetPinnedStateSafe(bool pinned)
        {
            this.protectPinnedProperty = false;
            this.SetValue(PinnedProperty, pinned);
            this.protectPinnedProperty = true;
        }

        public bool IsActivated
        {
            get
            {
                return (bool)this.GetValue(ActivatedProperty);
            }
        }

        public void Activate()
        {
            this.SetActiveStateSafe(true);
        }

        public void Deactivate()
        {
            this.SetActiveStateSafe(false);
        }

        private void SetActiveStateSafe(bool active)
        {
            this.protectActivatedProperty = false;
            this.SetValue(ActivatedProperty, active);
            this.protectActivatedProperty = true;
        }

        /// <summary>
        /// WinForms parent of the control hosting this element tree, or null while the element is
        /// not in a tree.
        /// </summary>
        protected Control ParentControl
        {
            get
            {
                if (ElementTree != null)
                    return ElementTree.Control.Parent;
                return null;
            }
        }

        /// <summary>
        /// Null when that parent is absent or does not implement IDockable.
        /// </summary>
        protected IDockable ParentDockable
        {
            get
            {
                return ParentControl as IDockable;
            }
        }

        internal bool CloseButtonVisible
        {
            get
            {
                return this.closeButton.Visibility == ElementVisibility.Visible;
            }
            set
            {
                if (value)
                    this.closeButton.Visibility = ElementVisibility.Visible;
                else
                    this.closeButton.Visibility = ElementVisibility.Collapsed;
            }
        }

        internal bool HideButtonVisible
        {
            get
            {
                return this.pinButton.Visibility == ElementVisibility.Visible;
            }
            set
            {
                if (value)
                    this.pinButton.Visibility = ElementVisibility.Visible;
                else
                    this.pinButton.Visibility = ElementVisibility.Collapsed;
            }
        }

        /// <summary>
        /// Hiding uses ElementVisibility.Hidden here, whereas the close and pin buttons use
        /// Collapsed.
        /// </summary>
        internal bool DropDownButtonVisible
        {
            get
            {
                return this.dropDownButton.Visibility == ElementVisibility.Visible;
            }
            set
            {
                if (value)
                    this.dropDownButton.Visibility = ElementVisibility.Visible;
                else
                    this.dropDownButton.Visibility = ElementVisibility.Hidden;
            }
        }

        /// <summary>
        /// Delegates to the TextPrimitive. Before CreateChildElements runs, reads return an empty
        /// string and writes are dropped.
        /// </summary>
        public override string Text
        {
            get
            {
                if (this.text != null)
                    return this.text.Text;
                else
                    return "";
            }
            set
            {
                if (this.text != null)
                    this.text.Text = value;
            }
        }

        public IDockable Element
        {
            get
            {
                return element;
            }
            set
            {
                element = value;
            }
        }

        public void EnsureVisible()
        {
            this.Activate();
        }
    }
}
