/*
 * The constructor walks a layout tree depth first. For each node it copies the LayoutList's
 * orientation, preferred size, state, positions and the index of its active element, and adds one
 * XmlDockWindow per window, so XmlSerializer writes the tree as nested Left and Right elements.
 * Deserialize walks the same shape back into new LayoutLists. It reuses windows it finds by ID
 * among the manager's managed dockables and creates the others from their saved type name, through
 * the designer host when one is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// A node of a docking site's layout tree (a BinaryNode of LayoutList) in the form XmlSerializer writes:
    /// the list's split orientation, size and state, its windows and its two child nodes.
    /// </summary>
    public class XmlDockNode
    {
        /// <summary>
        /// XmlSerializer writes each scalar field as an attribute, each window as a repeated Window
        /// element, and Left and Right as child elements.
        /// </summary>
        [XmlAttribute]
        public Orientation Orientation;
        [XmlAttribute]
        public int Width;
        [XmlAttribute]
        public int Height;
        [XmlAttribute]
        public DockState DockState;
        [XmlAttribute]
        public DockPosition DockPosition;
        [XmlAttribute]
        public DockPosition HidePosition;
        /// <summary>
        /// -1 means no active element; on load, any value outside 0 to Count-1 leaves the rebuilt
        /// list's active element unset.
        /// </summary>
        [XmlAttribute]
        public int Active = -1;
        [XmlElement("Window")]
        public List<XmlDockWindow> Windows = new List<XmlDockWindow>();
        public XmlDockNode Left;
        public XmlDockNode Right;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to read nodes back.
        /// </summary>
        public XmlDockNode()
        {
        }

        public XmlDockNode(BinaryNode<LayoutList> node)
        {
            LayoutList list = node.Value;
            this.Orientation = list.Orientation;
            this.Width = list.PreferredDockSize.Width;
            this.Height = list.PreferredDockSize.Height;
            this.DockState = list.DockState;
            this.DockPosition = list.DockPosition;
            this.HidePosition = list.HidePosition;
            // Stored as a position, so on load it can point to the same window in the rebuilt
            // list.
            this.Active = list.IndexOf(list.ActiveElement);

            foreach (IDockable window in list)
            {
                this.Windows.Add(new XmlDockWindow(window));
            }

            // A null child is left null, and XmlSerializer writes no element for it, so a leaf
            // loads back with no children.
            if (node.Left != null)
            {
                this.Left = new XmlDockNode(node.Left);
            }

            if (node.Right != null)
            {
                this.Right = new XmlDockNode(node.Right);
            }
        }

        /// <summary>
        /// Rebuilds the node for DockSite.LoadState, reusing the manager's windows by ID.
        /// </summary>
        public BinaryNode<LayoutList> Deserialize(DockingManager manager, IDesignerHost host)
        {
            BinaryNode<LayoutList> node = new BinaryNode<LayoutList>();
            node.Value = new LayoutList();
            node.Value.Orientation = this.Orientation;
            node.Value.PreferredDockSize = new Size(this.Width, this.Height);
            node.Value.DockState = this.DockState;
            node.Value.DockPosition = this.DockPosition;
            node.Value.HidePosition = this.HidePosition;

            // Windows are added in saved order, so the Active index picks out the same window
            // again.
            foreach (XmlDockWindow window in this.Windows)
            {
                node.Value.Add(window.Deserialize(manager, host));
            }

            // Each window either deserializes or throws, so Count equals the saved window count;
            // the check mainly skips -1. For example, Active 1 with two windows selects the
            // second.
            if (this.Active >= 0 && this.Active < node.Value.Count)
            {
                node.Value.ActiveElement = node.Value[this.Active];
            }

            if (this.Left != null)
            {
                node.Left = this.Left.Deserialize(manager, host);
            }

            if (this.Right != null)
            {
                node.Right = this.Right.Deserialize(manager, host);
            }

            return node;
        }

        /// <summary>
        /// A window of a layout list: its type, ID, text and state.
        /// </summary>
        public class XmlDockWindow
        {
            [XmlAttribute]
            public string Type;
            [XmlAttribute]
            public Guid ID;
            [XmlAttribute]
            public string Text;
            [XmlAttribute]
            public DockState DockState;
            [XmlAttribute]
            public DockPosition DockPosition;

            /// <summary>
            /// Needed by XmlSerializer.
            /// </summary>
            public XmlDockWindow()
            {
            }

            public XmlDockWindow(IDockable window)
            {
                // The assembly-qualified name lets Type.GetType resolve a window type from any
                // assembly on load.
                this.Type = window.GetType().AssemblyQualifiedName;
                this.ID = window.ID;
                this.Text = window.Text;
                this.DockState = window.DockState;
                this.DockPosition = window.DockPosition;
            }

            public IDockable Deserialize(DockingManager manager, IDesignerHost host)
            {
                // A managed window with the same ID is reused; a new one is created only when no
                // such window exists, and it gets the saved ID and Text.
                IDockable window = FindWindow(manager, this.ID);
                if (window == null)
                {
                    // With throwOnError true, a type that cannot be resolved throws instead of
                    // returning null, which ends the whole Deserialize.
                    Type type = System.Type.GetType(this.Type, true);
                    // With a designer host the window is created as a designer component;
                    // otherwise Activator needs a public parameterless constructor.
                    window = (IDockable)(host != null ? host.CreateComponent(type) : Activator.CreateInstance(type));
                    window.ID = this.ID;
                    window.Text = this.Text;
                }

                // Position and state are set on reused and new windows alike; the state goes
                // through ISupportDockingInternal, so the cast throws InvalidCastException for a
                // window that does not implement it.
                window.DockPosition = this.DockPosition;
                ((ISupportDockingInternal)window).SetState(this.DockState);
                return window;
            }

            /// <summary>
            /// Finds a window of the manager; a floating one is taken out of its container, which the load disposes.
            /// </summary>
            private static IDockable FindWindow(DockingManager manager, Guid id)
            {
                foreach (IDockable window in manager.GetManagedDockables())
                {
                    if (window.ID == id)
                    {
                        if (window.DockingSite != null && window.DockingSite.DockingSiteType == DockingSiteType.FloatingContainerSite)
                        {
                            ((Control)window).Parent = null;
                        }

                        return window;
                    }
                }

                // No window has this ID, so the caller creates a new one.
                return null;
            }
        }
    }
}
