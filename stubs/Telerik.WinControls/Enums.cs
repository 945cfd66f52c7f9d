// Stand-in for the Telerik element framework's enumerations (visibility, sizing, click, display, themes): only the values the docking files use.
namespace Telerik.WinControls
{
    public enum ElementVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public enum RadAutoSizeMode
    {
        WrapAroundChildren,
        FitToAvailableSize
    }

    public enum ClickMode
    {
        Release,
        Press
    }

    public enum DisplayStyle
    {
        Image = 1,
        Text = 2
    }

    public enum ChildrenListOptions
    {
        Normal
    }

    public enum ItemsChangeOperation
    {
        Inserted,
        Removed,
        Cleared,
        Set
    }

    public enum ThemeStorageType
    {
        Resource
    }
}

namespace Telerik.WinControls.Paint
{
    public enum RadFitToSizeMode
    {
        FitToParentPadding = 1
    }
}

namespace Telerik.WinControls.Helpers
{
    public enum TransparencyMode
    {
        UpDown
    }
}
