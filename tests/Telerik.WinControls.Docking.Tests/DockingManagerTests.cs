/*
 * Drives a DockingManager hosted in a ScreenHost form through docking, tabbing, documents, tab
 * groups, floating, hiding, splitter dragging and activation. It checks the resulting states,
 * bounds and events and, in places, the pixels on screen. Each test builds its own ScreenHost in a
 * using block, so that form and manager are disposed before the next test starts. Changes made
 * through the manager or by simulated input are followed by ScreenHost.Pump before layout or
 * visibility is asserted. Square makes one-colour images and TabShowsImage looks for that colour
 * on a tab.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telerik.WinControls.Docking.Tests
{
    public class DockingManagerTests
    {
        /// <summary>
        /// Returns a new 12 × 12 bitmap filled with one colour, so every pixel has that colour,
        /// which TabShowsImage relies on when it samples pixel (0, 0); the caller keeps the bitmap,
        /// here as a window's Image.
        /// </summary>
        private static Bitmap Square(Color color)
        {
            Bitmap image = new Bitmap(12, 12);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(color);
            }
            return image;
        }

        // Whether the window's tab shows its one-colour Image in the left half of its middle line (issue 17).
        private static bool TabShowsImage(DockWindow window)
        {
            // ControlBoundingRectangle is relative to the control hosting the element tree, and
            // RectangleToScreen turns it into the screen rectangle the pixel reads need.
            Rectangle tab = window.DockableTab.ElementTree.Control.RectangleToScreen(window.DockableTab.ControlBoundingRectangle);
            // Scans the middle row from the tab's left edge up to, but not including, its
            // horizontal middle: for a tab at Left 200, Top 10, 80 wide and 20 high, x runs from
            // 200 to 239 at y 20.
            for (int x = tab.Left; x < tab.Left + tab.Width / 2; x++)
            {
                // Colours are compared as ARGB integers, so a match needs exactly the same alpha
                // and channels; the first match ends the scan with true, and false means no pixel
                // in that half-row matched.
                if (ScreenHost.ScreenPixel(new Point(x, tab.Top + tab.Height / 2)).ToArgb() == ((Bitmap)window.Image).GetPixel(0, 0).ToArgb())
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void HostFormShowsTheDockingArea()
        {
            using (ScreenHost host = new ScreenHost())
            {
                Control site = (Control)host.Manager.PrimarySite;
                // The manager must fill the form's client width exactly, while its height may fall
                // one pixel short of the client height.
                Assert.Equal(host.Form.ClientSize.Width, host.Manager.Width);
                Assert.True(host.Manager.Height >= host.Form.ClientSize.Height - 1);
                Assert.True(site.Visible);
                // PrimarySite fills the manager's client area and reports the test form as its
                // HostForm.
                Assert.Equal(host.Manager.ClientSize, site.Size);
                Assert.Same(host.Form, host.Manager.PrimarySite.HostForm);
            }
        }

        [Fact]
        public void ToolWindowsDockToEachSideInTheirOwnPresenters()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel left = host.Dock("Left", DockPosition.Left);
                DockPanel right = host.Dock("Right", DockPosition.Right);
                DockPanel top = host.Dock("Top", DockPosition.Top);
                DockPanel bottom = host.Dock("Bottom", DockPosition.Bottom);

                Rectangle[] bounds = new Rectangle[4];
                DockPanel[] panels = { left, right, top, bottom };
                for (int i = 0; i < panels.Length; i++)
                {
                    // Each side gets its own DockPresenterControl, whose caption shows the panel's
                    // text and whose bounds enclose the panel.
                    DockPresenterControl presenter = (DockPresenterControl)panels[i].DefaultPresenter;
                    Assert.Equal(DockState.Docked, panels[i].DockState);
                    Assert.True(presenter.Visible);
                    Assert.Equal(panels[i].Text, presenter.DockPresenterElement.CaptionElement.Text);
                    Assert.True(panels[i].Visible);
                    Assert.True(presenter.Bounds.Contains(panels[i].Bounds));
                    bounds[i] = presenter.Bounds;
                }
                // bounds holds left, right, top and bottom in that order, so these compare left
                // with right and top with bottom; touching edges are allowed.
                Assert.True(bounds[0].Right <= bounds[1].Left);
                Assert.True(bounds[2].Bottom <= bounds[3].Top);
                // All four panels must be counted as managed in the Docked state.
                Assert.Equal(4, host.Manager.GetManagedDockables(DockState.Docked).Count);
            }
        }

        [Fact]
        public void FillTabsWindowsTogetherAndATabClickSwitchesThem()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel solution = host.Dock("Solution", DockPosition.Left);
                DockPanel properties = new DockPanel();
                properties.Text = "Properties";
                // Properties gets its image before it is docked and Solution only afterwards, so
                // the check covers both an image carried in and one set on a window already
                // tabbed.
                properties.Image = Square(Color.Red);
                // Fill puts Properties into Solution's presenter as a second tab instead of a new
                // pane, and Properties, the window added last, becomes the active one.
                host.Manager.SetDock(properties, solution, DockPosition.Fill);
                solution.Image = Square(Color.Lime);
                // Pump lets the tabs repaint before their pixels are read.
                ScreenHost.Pump();
                Assert.True(TabShowsImage(properties));
                Assert.True(TabShowsImage(solution));

                DockPresenterElement presenter = ScreenHost.Presenter(solution);
                Assert.Same(presenter, ScreenHost.Presenter(properties));
                Assert.Equal(2, presenter.TabStripElement.Items.Count);
                Assert.Same(properties, presenter.LayoutList.ActiveElement);

                List<string> events = new List<string>();
                // The handlers are attached only after setup, so the list records just the tab
                // click; the expected pair fixes the order changing then changed, each raised
                // once.
                host.Manager.DockTabChanging += delegate(object sender, DockTabChangingEventArgs e) { events.Add("changing " + e.DockWindow.Text); };
                host.Manager.DockTabChanged += delegate(object sender, DockTabChangedEventArgs e) { events.Add("changed " + e.DockWindow.Text); };
                ScreenHost.Click(solution.DockableTab);

                Assert.Equal(new string[] { "changing Solution", "changed Solution" }, events.ToArray());
                Assert.Same(solution, presenter.LayoutList.ActiveElement);
                Assert.Equal("Solution", presenter.CaptionElement.Text);
                // Only the active tab's window stays visible in a shared presenter.
                Assert.True(solution.Visible);
                Assert.False(properties.Visible);
            }
        }

        [Fact]
        public void DocumentsShowAsTabsAndMoveBetweenTabGroups()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DocumentPane one = host.Document("One");
                DocumentPane two = host.Document("Two");
                DocumentPane three = host.Document("Three");
                // The image is set on Two while Three is the active document, so Two's tab is
                // checked while it is not selected.
                two.Image = Square(Color.Red);
                ScreenHost.Pump();
                Assert.True(TabShowsImage(two));

                DocumentPresenterControl presenter = (DocumentPresenterControl)three.DefaultPresenter;
                Assert.Equal(3, host.Manager.Documents.Count);
                Assert.Equal(3, presenter.DocumentPresenterElement.TabStripElement.Items.Count);
                // The document added last becomes the active one.
                Assert.Same(three, host.Manager.ActiveDocument);
                Assert.True(three.Visible);

                host.Manager.ActiveDocument = one;
                ScreenHost.Pump();
                Assert.Same(one, host.Manager.ActiveDocument);

                // NewVerticalTabGroup returns true and moves Three into a new presenter to the
                // right of the first; MoveToPreviousTabGroup then moves it back into the original
                // presenter object.
                Assert.True(host.Manager.NewVerticalTabGroup(three));
                ScreenHost.Pump();
                Assert.NotSame(presenter, three.DefaultPresenter);
                Assert.True(((Control)three.DefaultPresenter).Left > presenter.Left);
                host.Manager.MoveToPreviousTabGroup(three);
                ScreenHost.Pump();
                Assert.Same(presenter, three.DefaultPresenter);

                // A horizontal group opens below the original, and moving One to the next group
                // puts it into Two's presenter.
                Assert.True(host.Manager.NewHorizontalTabGroup(two));
                ScreenHost.Pump();
                Assert.True(((Control)two.DefaultPresenter).Top > presenter.Top);
                host.Manager.MoveToNextTabGroup(one);
                ScreenHost.Pump();
                Assert.Same(two.DefaultPresenter, one.DefaultPresenter);

                bool closed = false;
                // CloseDocument raises Closed and lowers the document count by one.
                one.Closed += delegate { closed = true; };
                host.Manager.CloseDocument(one);
                ScreenHost.Pump();
                Assert.True(closed);
                Assert.Equal(2, host.Manager.Documents.Count);

                // RemoveDocument's effect on Documents is checked at once, without a Pump.
                host.Manager.RemoveDocument(three);
                Assert.Equal(1, host.Manager.Documents.Count);
                // CloseAllDocuments empties the list of the one document left.
                host.Manager.CloseAllDocuments();
                ScreenHost.Pump();
                Assert.Equal(0, host.Manager.Documents.Count);
            }
        }

        [Fact]
        public void ActiveDocumentReachesEveryTabGroupAndClosingAllNeedsNoDocumentContainer()
        {
            using (ScreenHost host = new ScreenHost())
            {
                // CloseAllDocuments(true) is called before any document exists, with only a tool
                // window docked; the documents added afterwards must still work.
                host.Dock("Tool", DockPosition.Left);
                host.Manager.CloseAllDocuments(true);

                DocumentPane one = host.Document("One");
                DocumentPane two = host.Document("Two");
                DocumentPane three = host.Document("Three");
                // Three goes to a new vertical group and Two follows it there, so that group holds
                // Three and Two with Two active, while One stays in the first group.
                host.Manager.NewVerticalTabGroup(three);
                host.Manager.MoveToNextTabGroup(two);
                ScreenHost.Pump();
                DocumentPresenterElement group = ((DocumentPresenterControl)three.DefaultPresenter).DocumentPresenterElement;
                Assert.Same(two, group.LayoutList.ActiveElement);

                // Setting ActiveDocument to a document in the second group must update that
                // group's active element and selected tab at once, with no Pump in between.
                host.Manager.ActiveDocument = three;
                Assert.Same(three, group.LayoutList.ActiveElement);
                Assert.Equal("Three", group.TabStripElement.SelectedTab.Text);
            }
        }

        [Fact]
        public void MakingADocumentOfAWindowInAFloatWindowKeepsTheOthersThere()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);
                DockPanel c = host.Dock("C", DockPosition.Bottom);
                // A is floated and B docked into A's float site as a tab, so one float form holds
                // two windows, while C gets a float form of its own.
                host.Manager.Float(a);
                host.Manager.SetDock(b, a.DockingSite, a, DockPosition.Fill);
                host.Manager.Float(c);
                ScreenHost.Pump();
                // Both float forms are kept so they can be checked after A and C become documents.
                Form shared = a.DockingSite.HostForm, alone = c.DockingSite.HostForm;

                // Making A a document moves it out of the shared form into the primary site;
                // making C one leaves C's form empty, and that form must be disposed.
                host.Manager.SetDocument(a);
                host.Manager.SetDocument(c);
                ScreenHost.Pump();

                Assert.Equal(2, host.Manager.Documents.Count);
                Assert.Same(host.Manager.PrimarySite, a.Parent);
                Assert.True(alone.IsDisposed);
                Assert.False(b.IsDisposed);
                // B must stay undisposed and visible in the same float form, so two docking sites
                // remain: the primary site and the shared float site.
                Assert.Same(shared, b.DockingSite.HostForm);
                Assert.True(b.Visible);
                Assert.Equal(2, host.Manager.DockingSites.Count);

                // A float window hidden when its layout is saved comes back hidden, without its site in it yet.
                shared.Hide();
                // The layout is saved with the shared form hidden and loaded back; B, which was in
                // that form, is then made a document and must land in the primary site.
                host.Manager.SetTreeXml(host.Manager.GetTreeXml());
                host.Manager.SetDocument(b);
                Assert.Same(host.Manager.PrimarySite, b.Parent);
            }
        }

        [Fact]
        public void HideShowCloseAndRemoveRaiseTheirEvents()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Dock("Other", DockPosition.Right);
                List<string> events = new List<string>();
                bool cancel = true;
                // The cancel flag is read on each DockingStateChanging call, so the same handler
                // first vetoes the change and later allows it.
                host.Manager.DockingStateChanging += delegate(object sender, DockingChangingEventArgs e) { events.Add("changing " + e.DockState); e.Cancel = cancel; };
                host.Manager.DockingStateChanged += delegate(object sender, DockingChangedEventArgs e) { events.Add("changed " + e.DockState); };
                panel.Closing += delegate { events.Add("closing"); };
                panel.Closed += delegate { events.Add("closed"); };

                // A vetoed Hide still raises Closing and DockingStateChanging, but neither
                // DockingStateChanged nor Closed, and the panel stays docked.
                host.Manager.Hide(panel);
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.Equal(new string[] { "closing", "changing Hidden" }, events.ToArray());

                cancel = false;
                events.Clear();
                // The allowed hide raises four events in this order: closing, changing, changed,
                // closed.
                host.Manager.Hide(panel);
                ScreenHost.Pump();
                Assert.Equal(DockState.Hidden, panel.DockState);
                Assert.False(panel.Visible);
                Assert.Equal(new string[] { "closing", "changing Hidden", "changed Hidden", "closed" }, events.ToArray());

                host.Manager.Show(panel);
                ScreenHost.Pump();
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.True(panel.Visible);

                events.Clear();
                DockPresenterElement presenter = ScreenHost.Presenter(panel);
                // The caption's close button is found by its class name and clicked; it leaves the
                // panel Hidden rather than removing it.
                ScreenHost.Click(ScreenHost.FindByClass(presenter.CaptionElement, "DockPresenterCaptionButtonClose"));
                Assert.Equal(DockState.Hidden, panel.DockState);
                Assert.Contains("closed", events);

                // Remove resets the state to Default, detaches the panel from its parent and drops
                // it from the managed list.
                host.Manager.Remove(panel);
                Assert.Equal(DockState.Default, panel.DockState);
                Assert.Null(panel.Parent);
                Assert.False(host.Manager.GetManagedDockables().Contains(panel));
            }
        }

        [Fact]
        public void DraggingASplitterResizesThePanesUnlessFixed()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel left = host.Dock("Left", DockPosition.Left);
                DockPanel right = host.Dock("Right", DockPosition.Right);
                DockSite site = (DockSite)host.Manager.PrimarySite;
                // Splitters[0] lies between the two presenters; its rectangle is in the site's
                // client coordinates, which Drag converts to screen coordinates.
                Rectangle splitter = site.Splitters[0].Rectangle;
                Point start = new Point(splitter.X + splitter.Width / 2, splitter.Y + splitter.Height / 2);
                int width = ((Control)left.DefaultPresenter).Width;

                // With FixedSplitters on, a 40-pixel drag must leave the left presenter's width
                // unchanged.
                host.Manager.FixedSplitters = true;
                Drag(site, start, 40);
                Assert.Equal(width, ((Control)left.DefaultPresenter).Width);

                host.Manager.FixedSplitters = false;
                Drag(site, start, 40);
                // With it off, the same drag from the same start widens the left presenter by
                // exactly 40 pixels, and the right presenter starts 4 pixels after the left one
                // ends.
                Assert.Equal(width + 40, ((Control)left.DefaultPresenter).Width);
                Assert.Equal(((Control)left.DefaultPresenter).Right + 4, ((Control)right.DefaultPresenter).Left);
            }
        }

        /// <summary>
        /// One press, one horizontal move by dx and one release at the end point; start is
        /// converted from site to screen coordinates first.
        /// </summary>
        private static void Drag(Control site, Point start, int dx)
        {
            Point p = site.PointToScreen(start);
            ScreenHost.MoveTo(p);
            ScreenHost.Button(true);
            ScreenHost.MoveTo(new Point(p.X + dx, p.Y));
            ScreenHost.Button(false);
        }

        // Escape ends a splitter move; it leaves the splitter's cursor alone when no move is on.
        [Fact]
        public void EscapeAfterAPressOffASplitterOrACancelledMoveKeepsTheSplitterCursor()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockSite site = (DockSite)host.Manager.PrimarySite;
                // A press on the empty site before any window is docked, so no splitter is under
                // it.
                ScreenHost.Click(ScreenHost.Center(ScreenHost.ScreenBounds(site)));
                host.Dock("Left", DockPosition.Left);
                host.Dock("Right", DockPosition.Right);
                Rectangle splitter = site.Splitters[0].Rectangle;
                Point start = new Point(splitter.X + splitter.Width / 2, splitter.Y + splitter.Height / 2);
                // The pointer is moved over the splitter before Escape, so the site shows the
                // splitter cursor; Escape with no move in progress must leave it as VSplit.
                PressEscapeOver(site, start);
                Assert.Equal(Cursors.VSplit, site.Cursor);

                // This handler cancels every splitter move, so the following drag moves nothing,
                // and Escape afterwards must again leave the VSplit cursor.
                site.SplitterMoving += delegate(object sender, SplitterCancelEventArgs e) { e.Cancel = true; };
                Drag(site, start, 40);
                PressEscapeOver(site, start);
                Assert.Equal(Cursors.VSplit, site.Cursor);
            }
        }

        private static void PressEscapeOver(Control site, Point p)
        {
            // The pointer goes over p first, so the cursor checked is the one shown there; Escape
            // is then pressed and released.
            ScreenHost.MoveTo(site.PointToScreen(p));
            ScreenHost.Key(ScreenHost.EscapeKey, true);
            ScreenHost.Key(ScreenHost.EscapeKey, false);
        }

        [Fact]
        public void ClickingAWindowActivatesItAndDeactivatesTheLastOne()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel first = host.Dock("First", DockPosition.Left);
                DockPanel second = host.Dock("Second", DockPosition.Right);
                // First is clicked before the handlers are attached, so the list records only what
                // the second click causes.
                ScreenHost.Click(ScreenHost.Center(ScreenHost.ScreenBounds(first)));
                List<string> events = new List<string>();
                first.Activated += delegate { events.Add("first activated"); };
                first.Deactivated += delegate { events.Add("first deactivated"); };
                second.Activated += delegate { events.Add("second activated"); };

                ScreenHost.Click(ScreenHost.Center(ScreenHost.ScreenBounds(second)));

                Assert.Contains("second activated", events);
                Assert.Contains("first deactivated", events);
                Assert.True(ScreenHost.Presenter(second).CaptionElement.IsActivated);
                Assert.False(ScreenHost.Presenter(first).CaptionElement.IsActivated);
                // The active and inactive caption fills are compared as ARGB integers with the
                // fixed colours given here.
                Assert.Equal(Color.FromArgb(0xFF, 0xE7, 0xA2).ToArgb(), ScreenHost.FindByClass(ScreenHost.Presenter(second).CaptionElement, "DockPresenterCaptionFill").BackColor.ToArgb());
                Assert.Equal(Color.FromArgb(0xDC, 0xE6, 0xF4).ToArgb(), ScreenHost.FindByClass(ScreenHost.Presenter(first).CaptionElement, "DockPresenterCaptionFill").BackColor.ToArgb());
            }
        }

        [Fact]
        public void PresentersClearedOfTheirListsDeactivateAndIgnoreACaptionDoubleClick()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel first = host.Dock("First", DockPosition.Left);
                DockPanel second = host.Dock("Second", DockPosition.Right);
                DocumentPane document = host.Document("Document");
                List<Exception> errors = new List<Exception>();
                // Application.ThreadException receives exceptions left unhandled on the UI thread,
                // so errors raised while the clicks are processed are collected instead of ending
                // the run; the handler is removed in finally because the event is static.
                ThreadExceptionEventHandler handler = delegate(object sender, ThreadExceptionEventArgs e) { errors.Add(e.Exception); };
                Application.ThreadException += handler;
                try
                {
                    second.Activate();
                    ILayoutPresenter presenter = second.DefaultPresenter;
                    // Clearing the presenter empties its list while Second stays docked;
                    // activating the document must then mark the cleared presenter inactive.
                    presenter.Clear();
                    document.Activate();
                    Assert.False(presenter.IsActive);

                    Point caption = ScreenHost.Center(((DockPresenterControl)presenter).DockPresenterElement.CaptionElement);
                    // The left end of the caption, clear of its buttons; two clicks make a double-click.
                    caption.X = ScreenHost.ScreenBounds((Control)presenter).Left + 8;
                    ScreenHost.Click(caption);
                    ScreenHost.Click(caption);
                    // The double-click on the cleared presenter must raise no exception and must
                    // leave Second docked.
                    Assert.Empty(errors);
                    Assert.Equal(DockState.Docked, second.DockState);

                    // The same check for the document's presenter: activated, cleared, then left
                    // for another window.
                    document.Activate();
                    presenter = document.DefaultPresenter;
                    presenter.Clear();
                    first.Activate();
                    Assert.False(presenter.IsActive);
                }
                finally
                {
                    Application.ThreadException -= handler;
                }
            }
        }
    }
}
