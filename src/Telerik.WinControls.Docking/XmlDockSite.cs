/*
 * XML-serializable record of one docking site: its layout tree, its type and assembly names and,
 * for sites hosted in a FloatContainer, the floating position and visibility. The constructor
 * captures these from a live site. Deserialize recreates the site by reflection, sets its manager,
 * loads the layout and restores position and visibility for DockSite instances.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using Telerik.WinControls.Docking;
using System.Reflection;
using System.Drawing;

namespace Telerik.WinControls.Docking
{
    public class XmlDockSite
    {
        [XmlElement("Sites")]
        public XmlDockNode RootNode;
        [XmlAttribute("Type")]
        public string Type;
        [XmlAttribute("Assembly")]
        public string Assembly;
        [XmlAttribute("FloatingLocation")]
        public string FloatingLocation;

        [XmlAttribute("Visible")]
        public string Visible;

        public XmlDockSite()
        {
        }
       
        public XmlDockSite(DockingManager manager, IDockingSite site)
        {
            // Only a BinaryNode<LayoutList> state is saved; any other result leaves RootNode null,
            // and Deserialize then skips LoadState.
            BinaryNode<LayoutList> node = site.SaveState() as BinaryNode<LayoutList>;
            if (node != null)
            {
                RootNode = new XmlDockNode(node);
            }
            Type = site.GetType().FullName;
            Assembly = site.GetType().Assembly.FullName;

            FloatContainer container = site.HostForm as FloatContainer;

            if (container != null)
            {
                // Stored as "X;Y"; for example, a container at (300, 150) gives "300;150", which
                // Deserialize splits back into a Point.
                FloatingLocation = container.Location.X + ";" + container.Location.Y;
                Visible = container.Visible.ToString();
            }
        }

        public IDockingSite Deserialize(DockingManager manager, System.ComponentModel.Design.IDesignerHost host)
        {
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and mscorlib. Otherwise the saved assembly is loaded and asked for the
            // type, which needs a public parameterless constructor.
            Type type = System.Type.GetType(this.Type);
            IDockingSite site = null;
            if (type != null)
            {
                site = (IDockingSite)System.Activator.CreateInstance(type);
            }
            else
            {
                Assembly assembly = System.Reflection.Assembly.Load(this.Assembly);
                if (assembly == null)
                    return null;
                site = (IDockingSite)assembly.CreateInstance(this.Type);
            }

            if (site == null)
                return null;
            site.DockingManager = manager;
            if (RootNode != null)
                site.LoadState(RootNode.Deserialize(manager, host));

            DockSite dockSite = site as DockSite;
            if (FloatingLocation != null && dockSite != null)
            {
                dockSite.Location = new Point(int.Parse(FloatingLocation.Split(new char[] { ';' })[0]), int.Parse(FloatingLocation.Split(new char[] { ';' })[1]));
            }
            // Visibility is only stored in the site's Hashtable under "Visible"; Hashtable.Add
            // throws if that key already exists.
            if (Visible != null && dockSite != null)
                dockSite.Hashtable.Add("Visible", bool.Parse(Visible));
            return site;
        }

        
    }
}
