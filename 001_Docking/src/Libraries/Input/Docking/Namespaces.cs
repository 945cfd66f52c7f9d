// Namespaces that `using` lines of the docking files name but from which nothing is used.
namespace Telerik.WinControls.Elements
{
}

namespace Telerik.WinControls.UI.Docking
{
}

namespace Telerik.WinControls.Docking.Resources
{
}
