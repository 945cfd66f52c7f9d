namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The shape of a docking site's layout tree, as DockSite.GetSiteComplexity tells it.
    /// </summary>
    public enum SiteComplexity
    {
        /// <summary>
        /// Unknown comes first, so it is the default of an unset value.
        /// </summary>
        Unknown,
        Empty,
        Plain,
        ComplexPlanar,
        ComplexMultiple
    }
}
