/*
 * Internal class with only an empty default constructor and no state.
 */
using System.Resources;

namespace Telerik.WinControls.Docking
{
    internal class ResFinder
    {
        public ResFinder()
        {
        }
    }
}
