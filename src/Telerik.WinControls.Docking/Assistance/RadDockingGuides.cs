/*
 * Hosts a DockingGuidesElement holding five button elements, each given its own style class, so
 * the theme can style each guide separately. Setting ThemeName clears every button's image,
 * applies the theme and then raises the element's ThemeChanged event. SetActiveGuide collapses
 * every button but one, so a form shows only the guide for its own position.
 */
using System;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking.Assistance
{
    /// <summary>
    /// Holds the themed images of the docking guides for a DockingGuidesForm. A guide without an image from the theme
    /// falls back to the form's built-in bitmap.
    /// </summary>
    public class RadDockingGuides : RadControl
    {
        private DockingGuidesElement guidesElement;

        public DockingGuidesElement GuidesElement
        {
            get { return this.guidesElement; }
        }

        /// <summary>
        /// Gets or sets the theme whose guide images are used.
        /// </summary>
        public new string ThemeName
        {
            get { return base.ThemeName; }
            set
            {
                // Images are cleared before the new theme is applied, so a guide that gets no
                // image from the new theme does not keep the previous theme's image.
                foreach (RadElement guide in this.guidesElement.Children)
                {
                    ((RadButtonElement)guide).Image = null;
                }

                base.ThemeName = value;
                // Raised after base.ThemeName has been set, so handlers see the new theme already
                // in place.
                this.guidesElement.OnThemeChanged();
            }
        }

        protected override void CreateChildItems(RadElement parent)
        {
            this.guidesElement = new DockingGuidesElement();
            parent.Children.Add(this.guidesElement);
        }
    }

    /// <summary>
    /// The five guides, one per DockPosition: Left, Top, Right, Bottom and the centre cross (Fill).
    /// </summary>
    public class DockingGuidesElement : RadElement
    {
        private RadButtonElement leftGuide;
        private RadButtonElement topGuide;
        private RadButtonElement rightGuide;
        private RadButtonElement bottomGuide;
        private RadButtonElement centerGuide;

        public event EventHandler ThemeChanged;

        public RadButtonElement LeftGuide
        {
            get { return this.leftGuide; }
        }

        public RadButtonElement TopGuide
        {
            get { return this.topGuide; }
        }

        public RadButtonElement RightGuide
        {
            get { return this.rightGuide; }
        }

        public RadButtonElement BottomGuide
        {
            get { return this.bottomGuide; }
        }

        public RadButtonElement CenterGuide
        {
            get { return this.centerGuide; }
        }

        protected override void CreateChildElements()
        {
            // Each Class name lets the theme style that guide on its own, and the order of
            // creation fixes the order of the guides in Children.
            this.leftGuide = this.CreateGuide("DockingGuidesLeft");
            this.topGuide = this.CreateGuide("DockingGuidesTop");
            this.rightGuide = this.CreateGuide("DockingGuidesRight");
            this.bottomGuide = this.CreateGuide("DockingGuidesBottom");
            this.centerGuide = this.CreateGuide("DockingGuidesCenter");
        }

        private RadButtonElement CreateGuide(string className)
        {
            RadButtonElement guide = new RadButtonElement();
            guide.Class = className;
            this.Children.Add(guide);
            return guide;
        }

        /// <summary>
        /// Shows only the guide of the given position.
        /// </summary>
        public void SetActiveGuide(DockPosition position)
        {
            // Exactly one guide stays visible for each of the five positions, and any other value,
            // such as Default, collapses all five. For example, Fill leaves only the centre guide
            // showing.
            this.leftGuide.Visibility = position == DockPosition.Left ? ElementVisibility.Visible : ElementVisibility.Collapsed;
            this.topGuide.Visibility = position == DockPosition.Top ? ElementVisibility.Visible : ElementVisibility.Collapsed;
            this.rightGuide.Visibility = position == DockPosition.Right ? ElementVisibility.Visible : ElementVisibility.Collapsed;
            this.bottomGuide.Visibility = position == DockPosition.Bottom ? ElementVisibility.Visible : ElementVisibility.Collapsed;
            this.centerGuide.Visibility = position == DockPosition.Fill ? ElementVisibility.Visible : ElementVisibility.Collapsed;
        }

        /// <summary>
        /// Raised by RadDockingGuides after a theme change.
        /// </summary>
        internal void OnThemeChanged()
        {
            if (this.ThemeChanged != null)
            {
                this.ThemeChanged(this, EventArgs.Empty);
            }
        }
    }
}
