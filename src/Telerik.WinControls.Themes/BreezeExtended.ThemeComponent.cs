/*
 * Loads the BreezeExtended theme package, embedded in this class's own assembly, into
 * ThemeResolutionService whenever the component is constructed, such as when it is dropped onto a
 * Windows Forms designer surface.
 */
using System.ComponentModel;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Themes
{
	/// <summary>
	/// Represents the BreezeExtended theme.
	/// </summary>
	[ToolboxItemFilter("System.Windows.Forms")]
	[Description("Enables BreezeExtended theme for the controls in your application")]
	[ToolboxItem(true)]
	public class BreezeExtendedTheme : RadThemeComponentBase
	{
		#region Constructors

		public BreezeExtendedTheme()
		{
			var shape = new TabIEShape();

			// The package is looked up by manifest resource name in this class's assembly, so the
			// .tssp file must be embedded there under exactly this namespace-qualified name.
			ThemeResolutionService.LoadPackageResource(typeof(BreezeExtendedTheme).Assembly, @"Telerik.WinControls.Themes.BreezeExtended.tssp");
		}
		#endregion
	}
	
}
