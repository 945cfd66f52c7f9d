/*
 * XML root "DockingTree" listing one XmlDockSite per docking site of a DockingManager, in the
 * manager's order. Deserialize rebuilds the sites in the same order and keeps null entries for
 * sites whose type could not be created.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using Telerik.WinControls.Docking;

namespace Telerik.WinControls.Docking
{
    [XmlRoot("DockingTree")]
    public class XmlDockingManager
    {
        [XmlElement("Sites")]
        public List<XmlDockSite> Sites = new List<XmlDockSite>();

        public XmlDockingManager()
        {
        }

        public XmlDockingManager(DockingManager manager)
        {
            for (int i = 0; i < manager.DockingSites.Count; i++)
            {
                Sites.Add(new XmlDockSite(manager, manager.DockingSites[i]));
            }
        }

        
        public List<IDockingSite> Deserialize(DockingManager manager, System.ComponentModel.Design.IDesignerHost host)
        {
            List<IDockingSite> sites = new List<IDockingSite>();
            for (int i = 0; i < Sites.Count; i++)
            {
                // Each site is given the same manager and designer host.
                sites.Add(Sites[i].Deserialize(manager, host));
            }

            return sites;
        }
    }
}
