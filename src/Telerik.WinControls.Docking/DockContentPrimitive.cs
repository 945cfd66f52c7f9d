/*
 * Rectangle primitive for dock content that, after the base field setup, sizes itself to fit
 * inside its parent's padding and clips its drawing to its bounds.
 */
using Telerik.WinControls;
using System.Windows.Forms;
using Telerik.WinControls.Paint;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.Docking
{
    public class DockContentPrimitive : RectanglePrimitive
    {
        protected override void InitializeFields()
        {
            base.InitializeFields();
            this.FitToSizeMode = RadFitToSizeMode.FitToParentPadding;
            this.ClipDrawing = true;
        }
    }
}
