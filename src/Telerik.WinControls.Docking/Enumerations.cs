using System;

namespace Telerik.WinControls.Docking
{
    #region enumeration AnimationType

    /// <summary>
    /// Specifies the animation type.
    /// </summary>
    internal enum AnimationType
    {
        Slide,
        Roll,
        Blend,
        ExpandCollapse
    }

    #endregion

    #region AutoHideTabGroupEventHandler

    public delegate void AutoHideTabGroupHandler(object sender, AutoHideTabGroupEventArgs e);

    #endregion

    #region enumeration DockPosition

    /// <summary>
    /// Specifies possible positions where a panel can dock to.
    /// 
    /// </summary>
    [Flags]
    public enum DockPosition
    {		
        /// <summary>
        /// Each position is a single bit, so values can be OR-ed into a set; for example, Left |
        /// Top is 0x03. Default has its own bit, 0x20, rather than zero, so it stays a distinct
        /// member of such a set.
        /// </summary>
        Left    = 0x01,
		Top     = 0x02,
		Right   = 0x04,
		Bottom  = 0x08,
		Fill    = 0x10,
		Default = 0x20
    }

    #endregion

    #region enumeration DockState


    /// <summary>
    /// Specifies the current dock state of a window.
    /// </summary>
    [Flags]
    public enum DockState
    {
        /// <summary>
        /// This is a floating toolwindow.
        /// </summary>
        Floating		= 0x01, 

        /// <summary>
        /// This window is docked.
        /// </summary>
        Docked			= 0x02,

        /// <summary>
        /// This window is a document.
        /// </summary>
        TabbedDocument	= 0x04,

        /// <summary>
        /// This window is auto hidden
        /// </summary>
        AutoHide        = 0x08,

        /// <summary>
        /// This window is hidden
        /// </summary>
        Hidden			= 0x10,

        /// <summary>
        /// Nothing changes
        /// </summary>
        Default         = 0x00
    }

    #endregion

    #region DockTabChangedEventHandler

    public delegate void DockTabChangedEventHandler(object sender, DockTabChangedEventArgs e);

    #endregion

    #region DockTabChangingEventHandler

    public delegate void DockTabChangingEventHandler(object sender, DockTabChangingEventArgs e);

    #endregion

    #region enumeration DockType

    /// <summary>
    /// Specifies the type of a dock window.
    /// </summary>
    public enum DockType
    {
        ToolWindow,
        Document
    }

    #endregion

    #region DockingChangedEventHandler

    public delegate void DockingChangedEventHandler(object sender, DockingChangedEventArgs e);

    #endregion

    #region DockingChangingEventHandler

    public delegate void DockingChangingEventHandler(object sender, DockingChangingEventArgs e);

    #endregion

    #region	enumeration DockingGuidesPosition

    /// <summary>	
    /// Subclass which enumerates the position of a panel.
    /// </summary>
    public enum DockingGuidesPosition
    {
        /// <summary>
        /// Values match DockPosition bit for bit, with Center in Fill's slot 0x10. The enum has no
        /// Flags attribute, so a combined value such as 0x03 prints as a number, not as names.
        /// </summary>
        Left    = 0x01,
        Top     = 0x02,
        Right   = 0x04,
        Bottom  = 0x08,
        Center  = 0x10,
        Default = 0x20
    }

    #endregion

    #region enumeration DockingGuidesType

    /// <summary>
    /// Specifies the type of pilotwindow guides that can be shown
    /// </summary>
    [Flags]
    internal enum DockingGuidesType
    {
        HostGuides = 0x01,
        TargetGuides = 0x02,
        /// <summary>
        /// HostAndTargetGuides is 0x03, both bits set.
        /// </summary>
        HostAndTargetGuides = HostGuides | TargetGuides,
        /// <summary>
        /// NoGuides is zero, so test it by equality: (x &amp; NoGuides) == NoGuides holds for every
        /// value.
        /// </summary>
        NoGuides = 0x00
    }

    #endregion

    #region enumeration DockingHintsType

    public enum DockingHintsType
    {
        /// <summary>
        /// Renders a translucent halftone hatch brush using the GeometricFrameXorNot ROP 
        /// </summary>
        HalftoneFrame            = 0x01,
        

        /// <summary>
        /// Renders a 1px light grey frame using the XorROP ROP
        /// </summary>
        ReversibleFrame          = 0x02,
        

        /// <summary>
        /// Renders a reversible light grey rectangular hint frame
        /// </summary>
        ReversibleRectangle      = 0x04,
        

        /// <summary>
        /// Renders a translucent color rectangle over the docking targets area
        /// </summary>
        TranslucentColorRectangle= 0x08,
        

        /// <summary>
        /// Renders a translucent ghost rectangle over the docking targets area
        /// </summary>
        TranslucentGhostRectangle= 0x10
    }

    #endregion

    #region enumeration DockingSiteType

    public enum DockingSiteType
    {        
        HostContainerSite       = 0x01,

        FloatingContainerSite   = 0x02,

        MDIRootSite             = 0x04,

        /// <summary>
        /// 0x80000000 is a uint literal outside int range, so the cast needs unchecked. The result
        /// is int.MinValue: only the sign bit is set, it is negative, and it is clear of the low
        /// bits the other site types use.
        /// </summary>
        Default = unchecked((int) 0x80000000)
    }

    #endregion

    #region enumeration DocumentLayoutStyle

    /// <summary>
    /// Subclass which enumerates the layout style of a document manager.
    /// </summary>
    public enum DocumentLayoutStyle
    {
        /// <summary>
        /// No member is zero, so a DocumentLayoutStyle field left at its default holds 0, which
        /// matches neither style.
        /// </summary>
        TabbedDocument = 0x02,
        MuiltipleDocument = 0x04
    }

    #endregion		
}
