/*
 * Saves and restores docking layouts as XML through the manager's file, string and LayoutTree
 * entry points. The checks confirm that the restored windows are the same objects, back in the
 * same places. A ScreenHost builds each layout; AssertNear compares screen bounds with one pixel
 * of slack per value. WithoutElement returns the current tree XML with one node cut out, so
 * partial layouts can be loaded. Other cases apply a tree set during initialization and load a
 * file that does not exist.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// Issue 11: DockingManager.SaveXML / LoadXML, GetTreeXml / SetTreeXml and LayoutTree.
    /// </summary>
    public class LayoutXmlTests
    {
        // The splitters share the site out again from the saved sizes, which may round by a pixel.
        private static void AssertNear(Rectangle expected, Rectangle actual)
        {
            // Each of X, Y, Width and Height may differ by at most 1; for example, (10,10,200,300)
            // matches (11,9,201,300). The failure message shows both rectangles.
            Assert.True(Math.Abs(expected.X - actual.X) <= 1 && Math.Abs(expected.Y - actual.Y) <= 1 &&
                Math.Abs(expected.Width - actual.Width) <= 1 && Math.Abs(expected.Height - actual.Height) <= 1, expected + " != " + actual);
        }

        [Fact]
        public void LoadXmlRestoresTheSavedLayoutWithTheSameWindows()
        {
            // GetTempFileName creates an empty temp file, which is deleted after the host is
            // disposed.
            string file = Path.GetTempFileName();
            using (ScreenHost host = new ScreenHost())
            {
                DockingManager manager = host.Manager;
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = new DockPanel();
                b.Text = "B";
                manager.SetDock(b, a, DockPosition.Bottom);
                DockPanel c = host.Dock("C", DockPosition.Right);
                DocumentPane d1 = host.Document("D1");
                DocumentPane d2 = host.Document("D2");
                DockPanel f = host.Dock("F", DockPosition.Top);
                // The saved layout mixes a docked pair, a window floating at (300,200), a pinned
                // window and documents split into two vertical tab groups.
                manager.Float(f, new Rectangle(300, 200, 200, 150));
                manager.Hide(c, true);
                manager.NewVerticalTabGroup(d2);
                ScreenHost.Pump();
                // Screen bounds taken before saving are the reference for the checks after
                // loading.
                Rectangle aBounds = ScreenHost.ScreenBounds(a), bBounds = ScreenHost.ScreenBounds(b);
                int events = 0;
                // LayoutSaved and LayoutLoaded are expected to fire once each, two events in all.
                manager.LayoutSaved += delegate { events++; };
                manager.LayoutLoaded += delegate { events++; };
                manager.SaveXML(file);

                // Every part of the layout is changed after saving, and D2 goes back into D1's
                // group, so both share one presenter.
                manager.Show(c);
                manager.SetDock(b, DockPosition.Right);
                manager.Float(a);
                manager.MoveToPreviousTabGroup(d2);
                manager.SetDock(f, DockPosition.Bottom);
                ScreenHost.Pump();
                Assert.Same(d1.DefaultPresenter, d2.DefaultPresenter);
                manager.LoadXML(file);
                ScreenHost.Pump();

                Assert.Equal(2, events);
                AssertNear(aBounds, ScreenHost.ScreenBounds(a));
                AssertNear(bBounds, ScreenHost.ScreenBounds(b));
                Assert.Equal(DockState.AutoHide, c.DockState);
                // Two sites: the primary site plus F's float container, while the float of A made
                // after saving is gone.
                Assert.Equal(2, manager.DockingSites.Count);
                Assert.Equal(DockState.Floating, f.DockState);
                Assert.Equal(new Point(300, 200), f.FindForm().Location);
                Assert.Equal(2, manager.Documents.Count);
                Assert.IsType<DocumentPresenterControl>(d1.DefaultPresenter);
                Assert.IsType<DocumentPresenterControl>(d2.DefaultPresenter);
                // The vertical split is restored, so the two documents have separate presenters
                // again.
                Assert.NotSame(d1.DefaultPresenter, d2.DefaultPresenter);
            }
            File.Delete(file);
        }

        [Fact]
        public void LayoutTreeSetBeforeEndInitIsAppliedWithItsWindows()
        {
            // The XML and the panel's ID come from a first host that is then disposed, so the
            // second manager has to create a new window from the XML.
            string xml;
            Guid id;
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Right);
                id = a.ID;
                xml = host.Manager.GetTreeXml();
            }

            using (Form form = new Form())
            {
                DockingManager manager = new DockingManager();
                ((ISupportInitialize)manager).BeginInit();
                // LayoutTree is set between BeginInit and EndInit, before the manager has a
                // parent; the checks after EndInit expect the layout to be applied.
                manager.LayoutTree = xml;
                form.Controls.Add(manager);
                ((ISupportInitialize)manager).EndInit();

                IDockable created = manager.PrimarySite.ManagedDockables[0];
                Assert.IsType<DockPanel>(created);
                Assert.Equal(id, created.ID);
                Assert.Equal("A", created.Text);
                Assert.Equal(DockState.Docked, created.DockState);
            }
        }

        // The layout of the host's windows with one element of it taken out.
        private static string WithoutElement(ScreenHost host, string xpath)
        {
            // xpath must match a node; otherwise node is null and removing it throws.
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(host.Manager.GetTreeXml());
            XmlNode node = xml.SelectSingleNode(xpath);
            node.ParentNode.RemoveChild(node);
            return xml.OuterXml;
        }

        [Fact]
        public void LayoutsWithoutSomeNodesLoadAndKeepThePrimarySite()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockingManager manager = host.Manager;
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = new DockPanel();
                b.Text = "B";
                manager.SetDock(b, a, DockPosition.Bottom);
                ScreenHost.Pump();

                // B's node is left alone in its parent, as its Right.
                manager.SetTreeXml(WithoutElement(host, "//Left[Window/@Text='A']"));
                ScreenHost.Pump();
                Assert.NotNull(b.DefaultPresenter);
                // B then fills the whole client area of the primary site.
                Assert.Equal(((Control)manager.PrimarySite).ClientRectangle, ((Control)b.DefaultPresenter).Bounds);

                // A site without its tree of nodes.
                manager.SetTreeXml(WithoutElement(host, "/DockingTree/Sites/Sites"));
                Assert.Equal(0, manager.PrimarySite.ManagedDockables.Count);

                // With no Sites element at all, only the primary site remains, and docking A again
                // still works.
                manager.SetTreeXml(WithoutElement(host, "/DockingTree/Sites"));
                Assert.Equal(new IDockingSite[] { manager.PrimarySite }, manager.DockingSites.ToArray());
                manager.SetDock(a, DockPosition.Left);
                ScreenHost.Pump();
                Assert.True(a.Visible);
            }
        }

        [Fact]
        public void MissingFileFailsAndKeepsTheLayout()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);

                // Loading a path that does not exist must throw; any exception type passes.
                Assert.ThrowsAny<Exception>(() => host.Manager.LoadXML(Path.Combine(Path.GetTempPath(), "no-such-layout.xml")));

                // The layout from before the failed load is unchanged.
                Assert.Equal(DockState.Docked, a.DockState);
                Assert.Same(a, host.Manager.PrimarySite.ManagedDockables[0]);
            }
        }
    }
}
