using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// A host form with a DockingManager, shown under the X display, as an application uses it.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        private const int WM_MOUSEACTIVATE = 0x21;
        public readonly Form Form = new Form();
        public readonly DockingManager Manager = new DockingManager();

        public Host()
        {
            this.Form.Size = new Size(800, 600);
            this.Manager.Dock = DockStyle.Fill;
            ((ISupportInitialize)this.Manager).BeginInit();
            this.Form.Controls.Add(this.Manager);
            ((ISupportInitialize)this.Manager).EndInit();
            this.Form.Show();
            Pump();
            System.Threading.Thread.Sleep(100);
            Pump();
        }

        public static void Pump()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
            }
        }

        public DockPanel Dock(string text, DockPosition position)
        {
            DockPanel panel = new DockPanel();
            panel.Text = text;
            this.Manager.SetDock(panel, position);
            Pump();
            return panel;
        }

        public DocumentPane Document(string text)
        {
            DocumentPane document = new DocumentPane();
            document.Text = text;
            this.Manager.SetDocument(document);
            Pump();
            return document;
        }

        public static DockPresenterElement Presenter(DockWindow window)
        {
            return ((DockPresenterControl)window.DefaultPresenter).DockPresenterElement;
        }

        // Mouse input as the control receives it from the system (its protected On* handlers).
        public static void Mouse(Control control, string handler, Point location, MouseButtons button)
        {
            MethodInfo method = typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(MouseEventArgs) }, null);
            method.Invoke(control, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, location.X, location.Y, 0) });
            Pump();
        }

        // A left click in the middle of an element of a presenter, as Windows delivers it: the pointer moves there,
        // WM_MOUSEACTIVATE goes to the control and up its parents (these On* calls bypass the message loop, where the
        // stand-in sends it for real presses), then move, down and up. A click that does not move is no drag, so the drag
        // manager that a caption press starts sees the button go up.
        public void Click(RadElement element)
        {
            Control control = element.ElementTree.Control;
            Rectangle r = element.ControlBoundingRectangle;
            Point center = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            Cursor.Position = control.PointToScreen(center);
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            for (Control c = control; c != null; c = c.Parent)
            {
                wndProc.Invoke(c, new object[] { Message.Create(c.Handle, WM_MOUSEACTIVATE, IntPtr.Zero, IntPtr.Zero) });
            }
            Mouse(control, "OnMouseMove", center, MouseButtons.None);
            Mouse(control, "OnMouseDown", center, MouseButtons.Left);
            Mouse(control, "OnMouseUp", center, MouseButtons.Left);
            if (this.Manager.DragManager.Dragging)
            {
                ((DragManager)this.Manager.DragManager).EndDrag(Control.MousePosition);
            }
        }

        public static RadElement FindByClass(RadElement element, string className)
        {
            if (element.Class == className)
            {
                return element;
            }
            foreach (RadElement child in element.Children)
            {
                RadElement found = FindByClass(child, className);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void Dispose()
        {
            this.Form.Close();
            this.Form.Dispose();
        }
    }

    public class DockingManagerTests
    {
        [Fact]
        public void HostFormShowsTheDockingArea()
        {
            using (Host host = new Host())
            {
                Control site = (Control)host.Manager.PrimarySite;
                Assert.Equal(host.Form.ClientSize.Width, host.Manager.Width);
                Assert.True(host.Manager.Height >= host.Form.ClientSize.Height - 1);
                Assert.True(site.Visible);
                Assert.Equal(host.Manager.ClientSize, site.Size);
                Assert.Same(host.Form, host.Manager.PrimarySite.HostForm);
            }
        }

        [Fact]
        public void ToolWindowsDockToEachSideInTheirOwnPresenters()
        {
            using (Host host = new Host())
            {
                DockPanel left = host.Dock("Left", DockPosition.Left);
                DockPanel right = host.Dock("Right", DockPosition.Right);
                DockPanel top = host.Dock("Top", DockPosition.Top);
                DockPanel bottom = host.Dock("Bottom", DockPosition.Bottom);

                Rectangle[] bounds = new Rectangle[4];
                DockPanel[] panels = { left, right, top, bottom };
                for (int i = 0; i < panels.Length; i++)
                {
                    DockPresenterControl presenter = (DockPresenterControl)panels[i].DefaultPresenter;
                    Assert.Equal(DockState.Docked, panels[i].DockState);
                    Assert.True(presenter.Visible);
                    Assert.Equal(panels[i].Text, presenter.DockPresenterElement.CaptionElement.Text);
                    Assert.True(panels[i].Visible);
                    Assert.True(presenter.Bounds.Contains(panels[i].Bounds));
                    bounds[i] = presenter.Bounds;
                }
                Assert.True(bounds[0].Right <= bounds[1].Left);
                Assert.True(bounds[2].Bottom <= bounds[3].Top);
                Assert.Equal(4, host.Manager.GetManagedDockables(DockState.Docked).Count);
            }
        }

        [Fact]
        public void FillTabsWindowsTogetherAndATabClickSwitchesThem()
        {
            using (Host host = new Host())
            {
                DockPanel solution = host.Dock("Solution", DockPosition.Left);
                DockPanel properties = new DockPanel();
                properties.Text = "Properties";
                host.Manager.SetDock(properties, solution, DockPosition.Fill);
                Host.Pump();

                DockPresenterElement presenter = Host.Presenter(solution);
                Assert.Same(presenter, Host.Presenter(properties));
                Assert.Equal(2, presenter.TabStripElement.Items.Count);
                Assert.Same(properties, presenter.LayoutList.ActiveElement);

                List<string> events = new List<string>();
                host.Manager.DockTabChanging += delegate(object sender, DockTabChangingEventArgs e) { events.Add("changing " + e.DockWindow.Text); };
                host.Manager.DockTabChanged += delegate(object sender, DockTabChangedEventArgs e) { events.Add("changed " + e.DockWindow.Text); };
                host.Click(solution.DockableTab);

                Assert.Equal(new string[] { "changing Solution", "changed Solution" }, events.ToArray());
                Assert.Same(solution, presenter.LayoutList.ActiveElement);
                Assert.Equal("Solution", presenter.CaptionElement.Text);
                Assert.True(solution.Visible);
                Assert.False(properties.Visible);
            }
        }

        [Fact]
        public void DocumentsShowAsTabsAndMoveBetweenTabGroups()
        {
            using (Host host = new Host())
            {
                DocumentPane one = host.Document("One");
                DocumentPane two = host.Document("Two");
                DocumentPane three = host.Document("Three");

                DocumentPresenterControl presenter = (DocumentPresenterControl)three.DefaultPresenter;
                Assert.Equal(3, host.Manager.Documents.Count);
                Assert.Equal(3, presenter.DocumentPresenterElement.TabStripElement.Items.Count);
                Assert.Same(three, host.Manager.ActiveDocument);
                Assert.True(three.Visible);

                host.Manager.ActiveDocument = one;
                Host.Pump();
                Assert.Same(one, host.Manager.ActiveDocument);

                Assert.True(host.Manager.NewVerticalTabGroup(three));
                Host.Pump();
                Assert.NotSame(presenter, three.DefaultPresenter);
                Assert.True(((Control)three.DefaultPresenter).Left > presenter.Left);
                host.Manager.MoveToPreviousTabGroup(three);
                Host.Pump();
                Assert.Same(presenter, three.DefaultPresenter);

                Assert.True(host.Manager.NewHorizontalTabGroup(two));
                Host.Pump();
                Assert.True(((Control)two.DefaultPresenter).Top > presenter.Top);
                host.Manager.MoveToNextTabGroup(one);
                Host.Pump();
                Assert.Same(two.DefaultPresenter, one.DefaultPresenter);

                bool closed = false;
                one.Closed += delegate { closed = true; };
                host.Manager.CloseDocument(one);
                Host.Pump();
                Assert.True(closed);
                Assert.Equal(2, host.Manager.Documents.Count);

                host.Manager.RemoveDocument(three);
                Assert.Equal(1, host.Manager.Documents.Count);
                host.Manager.CloseAllDocuments();
                Host.Pump();
                Assert.Equal(0, host.Manager.Documents.Count);
            }
        }

        [Fact]
        public void HideShowCloseAndRemoveRaiseTheirEvents()
        {
            using (Host host = new Host())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Dock("Other", DockPosition.Right);
                List<string> events = new List<string>();
                bool cancel = true;
                host.Manager.DockingStateChanging += delegate(object sender, DockingChangingEventArgs e) { events.Add("changing " + e.DockState); e.Cancel = cancel; };
                host.Manager.DockingStateChanged += delegate(object sender, DockingChangedEventArgs e) { events.Add("changed " + e.DockState); };
                panel.Closing += delegate { events.Add("closing"); };
                panel.Closed += delegate { events.Add("closed"); };

                host.Manager.Hide(panel);
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.Equal(new string[] { "closing", "changing Hidden" }, events.ToArray());

                cancel = false;
                events.Clear();
                host.Manager.Hide(panel);
                Host.Pump();
                Assert.Equal(DockState.Hidden, panel.DockState);
                Assert.False(panel.Visible);
                Assert.Equal(new string[] { "closing", "changing Hidden", "changed Hidden", "closed" }, events.ToArray());

                host.Manager.Show(panel);
                Host.Pump();
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.True(panel.Visible);

                events.Clear();
                DockPresenterElement presenter = Host.Presenter(panel);
                host.Click(Host.FindByClass(presenter.CaptionElement, "DockPresenterCaptionButtonClose"));
                Assert.Equal(DockState.Hidden, panel.DockState);
                Assert.Contains("closed", events);

                host.Manager.Remove(panel);
                Assert.Equal(DockState.Default, panel.DockState);
                Assert.Null(panel.Parent);
                Assert.False(host.Manager.GetManagedDockables().Contains(panel));
            }
        }

        [Fact]
        public void DraggingASplitterResizesThePanesUnlessFixed()
        {
            using (Host host = new Host())
            {
                DockPanel left = host.Dock("Left", DockPosition.Left);
                DockPanel right = host.Dock("Right", DockPosition.Right);
                DockSite site = (DockSite)host.Manager.PrimarySite;
                Rectangle splitter = site.Splitters[0].Rectangle;
                Point start = new Point(splitter.X + splitter.Width / 2, splitter.Y + splitter.Height / 2);
                int width = ((Control)left.DefaultPresenter).Width;

                host.Manager.FixedSplitters = true;
                Drag(site, start, 40);
                Assert.Equal(width, ((Control)left.DefaultPresenter).Width);

                host.Manager.FixedSplitters = false;
                Drag(site, start, 40);
                Assert.Equal(width + 40, ((Control)left.DefaultPresenter).Width);
                Assert.Equal(((Control)left.DefaultPresenter).Right + 4, ((Control)right.DefaultPresenter).Left);
            }
        }

        private static void Drag(Control site, Point start, int dx)
        {
            Host.Mouse(site, "OnMouseMove", start, MouseButtons.None);
            Host.Mouse(site, "OnMouseDown", start, MouseButtons.Left);
            Host.Mouse(site, "OnMouseMove", new Point(start.X + dx, start.Y), MouseButtons.Left);
            Host.Mouse(site, "OnMouseUp", new Point(start.X + dx, start.Y), MouseButtons.Left);
        }

        [Fact]
        public void ClickingAWindowActivatesItAndDeactivatesTheLastOne()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel first = host.Add(new DockPanel(), "First", DockPosition.Left);
                DockPanel second = host.Add(new DockPanel(), "Second", DockPosition.Right);
                ScreenHost.Click(ScreenHost.Center(ScreenHost.ScreenBounds(first)));
                List<string> events = new List<string>();
                first.Activated += delegate { events.Add("first activated"); };
                first.Deactivated += delegate { events.Add("first deactivated"); };
                second.Activated += delegate { events.Add("second activated"); };

                ScreenHost.Click(ScreenHost.Center(ScreenHost.ScreenBounds(second)));

                Assert.Contains("second activated", events);
                Assert.Contains("first deactivated", events);
                Assert.True(Host.Presenter(second).CaptionElement.IsActivated);
                Assert.False(Host.Presenter(first).CaptionElement.IsActivated);
                Assert.Equal(Color.FromArgb(0xFF, 0xE7, 0xA2).ToArgb(), Host.FindByClass(Host.Presenter(second).CaptionElement, "DockPresenterCaptionFill").BackColor.ToArgb());
                Assert.Equal(Color.FromArgb(0xDC, 0xE6, 0xF4).ToArgb(), Host.FindByClass(Host.Presenter(first).CaptionElement, "DockPresenterCaptionFill").BackColor.ToArgb());
            }
        }
    }
}
