/*
 * Shows a caption button's glyph based on three flags: whether it is pressed, whether its caption
 * is activated and whether the mouse is over it. The five glyphs are stored as display-affecting
 * element properties. OnPropertyChanged watches the mouse-over, mouse-down and the caption's
 * ActivatedProperty. Each time one changes, it reads the other two flags from the current state
 * and passes all three to SetIcon, which picks one glyph and assigns it to Image. ResetIcon
 * recomputes from the current state alone. It runs after the pin state is set and whenever any
 * property gets a new Image value, so a changed glyph shows at once.
 */
using System;
using Telerik.WinControls.UI;
using System.Drawing;

namespace Telerik.WinControls.Docking
{
    public class CaptionButton : RadButtonElement
    {
        public enum ButtonType
        {
            Close,
            AutoHide,
        }

        /// <summary>
        /// Each glyph property starts with no image, and AffectsDisplay makes a change repaint the
        /// element. When the glyph SetIcon picks is null, it uses glyphDefault instead.
        /// </summary>
        public static RadProperty GlyphInactiveNormalProperty = RadProperty.Register(
           "GlyphInactiveNormal",
            typeof(Image),
           typeof(CaptionButton),
           new RadElementPropertyMetadata(null, ElementPropertyOptions.AffectsDisplay)
           );
        public static RadProperty GlyphInactiveHoverProperty = RadProperty.Register(
           "GlyphInactiveHover",
            typeof(Image),
           typeof(CaptionButton),
           new RadElementPropertyMetadata(null, ElementPropertyOptions.AffectsDisplay)
           );
        public static RadProperty GlyphActiveNormalProperty = RadProperty.Register(
           "GlyphActiveNormal",
            typeof(Image),
           typeof(CaptionButton),
           new RadElementPropertyMetadata(null, ElementPropertyOptions.AffectsDisplay)
           );
        public static RadProperty GlyphActiveHoverProperty = RadProperty.Register(
           "GlyphActiveHover",
            typeof(Image),
           typeof(CaptionButton),
           new RadElementPropertyMetadata(null, ElementPropertyOptions.AffectsDisplay)
           );
        public static RadProperty GlyphClickedProperty = RadProperty.Register(
           "GlyphClicked",
            typeof(Image),
           typeof(CaptionButton),
           new RadElementPropertyMetadata(null, ElementPropertyOptions.AffectsDisplay)
           );

        internal const int CaptionHeight = 26;

        /// <summary>
        /// The design-time image editor is named by its assembly-qualified type name, so this
        /// assembly needs no compile-time reference to the design assembly that holds the editor.
        /// </summary>
        private const string RadImageEditorString = "Telerik.WinControls.Design.RadImageTypeEditor, Telerik.WinControls.UI.Design, Version=2010.2.10.0914, Culture=neutral, PublicKeyToken=5bb2a467cbec794e";

        // Fields
        Image glyphDefault = null;

        /// <summary>
        /// Sets image-only display, centred in the button, so the glyph that SetIcon assigns to
        /// Image is the only visible content.
        /// </summary>
        protected override void InitializeFields()
        {
            base.InitializeFields();
            this.DisplayStyle = DisplayStyle.Image;
            this.ImageAlignment = ContentAlignment.MiddleCenter;
        }

     
        /// <summary>
        /// Recomputes the glyph from the current pressed, activated and hover state. IsPinned and
        /// OnPropertyChanged call it when no single flag change is being handled.
        /// </summary>
        public void ResetIcon()
        {
            bool clicked = this.IsMouseDown;
            bool active = (bool)GetValue(DockPresenterCaptionElement.ActivatedProperty);
            bool hover = this.IsMouseOver;
            this.SetIcon( clicked, active, hover);
        }

        /// <summary>
        /// Each branch takes the flag that changed from e.NewValue, the value being applied, and
        /// reads the other two from the current state. Example: the mouse enters a button that is
        /// not pressed, on an inactive caption, which gives clicked false, active false and hover
        /// true, so GlyphInactiveHover is shown.
        /// </summary>
        protected override void OnPropertyChanged(RadPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == RadElement.IsMouseOverProperty)
            {
                bool clicked = this.IsMouseDown;
                bool active = (bool)GetValue(DockPresenterCaptionElement.ActivatedProperty);
                bool hover = (bool)e.NewValue;
                this.SetIcon( clicked, active, hover);
            }
            else if (e.Property == RadElement.IsMouseDownProperty)
            {
                bool clicked = (bool)e.NewValue;
                bool active = (bool)GetValue(DockPresenterCaptionElement.ActivatedProperty);
                bool hover = this.IsMouseOver;
                this.SetIcon( clicked, active, hover);
            }
            else if (e.Property == DockPresenterCaptionElement.ActivatedProperty)
            {
                bool clicked = this.IsMouseDown;
                bool active = (bool)e.NewValue;
                bool hover = this.IsMouseOver;
                this.SetIcon( clicked, active, hover);
            }
            else if (e.NewValue is Image)
            {
                this.ResetIcon();
            }
        }

        /// <summary>
        /// Returns null when no file exists at the path instead of letting Image.FromFile throw.
        /// GDI+ keeps the loaded file open for as long as the image lives.
        /// </summary>
        protected virtual Image InitializeIconFromFile(string imageUri)
        {
        
            if (System.IO.File.Exists(imageUri))
            {
                return Image.FromFile(imageUri);
            }

            return null;
        }
       
        /// <summary>
        /// Pressed takes priority, then activated, then inactive. Hover only chooses between the
        /// Normal and Hover variants within the activated or inactive pair. Example: clicked true,
        /// active false and hover true gives GlyphClicked, whatever the other two flags are.
        /// </summary>
        internal void SetIcon(bool clicked, bool active, bool hover)
        {
            Image image = null;

            if (clicked)
            {
                image = this.GlyphClicked;
            }
            else if (active)
            {
                image = hover ? this.GlyphActiveHover : this.GlyphActiveNormal;
            }
            else
            {
                image = hover ? this.GlyphInactiveHover : this.GlyphInactiveNormal;
            }
           
            // An unset glyph for the chosen state falls back to glyphDefault.
            if (image == null)
            {
                image = glyphDefault;
            }

            this.Image = image;
        }

        #region Properties
      
        /// <summary>
        /// The value is stored in the caption's PinnedProperty. Setting it also calls ResetIcon, so
        /// the displayed glyph is recomputed right after the change.
        /// </summary>
        public bool IsPinned
        {
            get { return (bool)this.GetValue(DockPresenterCaptionElement.PinnedProperty); }
            set
            {
                this.SetValue(DockPresenterCaptionElement.PinnedProperty, value);
                this.ResetIcon();
            }
        }

        /// <summary>
        /// Each glyph property is a thin wrapper over its registered RadProperty. The editor and
        /// converter attributes let the designer pick and serialize the image.
        /// </summary>
        [System.ComponentModel.Editor(RadImageEditorString, typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(Telerik.WinControls.Primitives.ImageTypeConverter))]
        public Image GlyphInactiveNormal
        {
            get
            {
                return (Image)this.GetValue(GlyphInactiveNormalProperty);
            }
            set
            {
                this.SetValue(GlyphInactiveNormalProperty, value);
            }
        }
        [System.ComponentModel.Editor(RadImageEditorString, typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(Telerik.WinControls.Primitives.ImageTypeConverter))]
        public Image GlyphInactiveHover
        {
            get
            {
                return (Image)this.GetValue(GlyphInactiveHoverProperty);
            }
            set
            {
                this.SetValue(GlyphInactiveHoverProperty, value);
            }
        }

        [System.ComponentModel.Editor(RadImageEditorString, typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(Telerik.WinControls.Primitives.ImageTypeConverter))]
        public Image GlyphActiveNormal
        {
            get
            {
                return (Image)this.GetValue(GlyphActiveNormalProperty);
            }
            set
            {
                this.SetValue(GlyphActiveNormalProperty, value);
            }
        }
        [System.ComponentModel.Editor(RadImageEditorString, typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(Telerik.WinControls.Primitives.ImageTypeConverter))]
        public Image GlyphActiveHover
        {
            get
            {
                return (Image)this.GetValue(GlyphActiveHoverProperty);
            }
            set
            {
                this.SetValue(GlyphActiveHoverProperty, value);
            }
        }

        [System.ComponentModel.Editor(RadImageEditorString, typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(Telerik.WinControls.Primitives.ImageTypeConverter))]
        public Image GlyphClicked
        {
            get
            {
                return (Image)this.GetValue(GlyphClickedProperty);
            }
            set
            {
                this.SetValue(GlyphClickedProperty, value);
            }
        }
        #endregion
    }
}
