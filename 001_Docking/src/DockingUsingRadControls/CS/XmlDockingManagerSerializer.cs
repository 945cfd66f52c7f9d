using System.Xml.Serialization;
using Telerik.WinControls.Docking;

namespace Microsoft.Xml.Serialization.GeneratedAssembly
{
    /// <summary>
    /// The XmlSerializer of a saved docking layout, under the name the pre-generated serializer assembly gave it.
    /// </summary>
    public sealed class XmlDockingManagerSerializer : XmlSerializer
    {
        public XmlDockingManagerSerializer()
            : base(typeof(XmlDockingManager))
        {
        }
    }
}
