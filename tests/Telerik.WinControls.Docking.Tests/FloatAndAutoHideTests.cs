/*
 * Exercises floating and auto-hide behaviour of the docking manager through a ScreenHost that owns
 * a form and a manager, docks named panels and drives real mouse input. The floating tests check
 * that each floated panel gets a FloatContainer owned by the host form. That container's site is
 * counted in DockingSites and goes away once its last panel leaves, and Reset and Dispose close
 * any containers still open. The auto-hide tests pin panels to a side strip, then hover over,
 * click or drag the slid-out AutoHidePanel. They check its visibility and bounds and the panel's
 * AutoHideSize. Most steps let the host pump or wait after a change before asserting.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace Telerik.WinControls.Docking.Tests
{
    public class FloatAndAutoHideTests
    {
        [Fact]
        public void AFloatingWindowLivesInAnOwnedFloatContainerThatLeavesWithIt()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                // Float with no position gives the panel a new floating site; its HostForm is cast
                // to FloatContainer below, and the cast throws if the panel ended up hosted some
                // other way.
                host.Manager.Float(panel);
                ScreenHost.Pump();

                FloatContainer container = (FloatContainer)panel.DockingSite.HostForm;
                Assert.Equal(DockState.Floating, panel.DockState);
                Assert.Equal(DockingSiteType.FloatingContainerSite, panel.DockingSite.DockingSiteType);
                Assert.Same(host.Form, container.Owner);
                Assert.True(container.Visible);
                Assert.Equal("Panel", container.Text);
                // Two sites here: the primary site plus the site of the float container.
                Assert.Equal(2, host.Manager.DockingSites.Count);

                // Docking back into the primary site empties the float site, so its container is
                // disposed and the count drops back to one.
                host.Manager.SetDock(panel, DockPosition.Right);
                ScreenHost.Pump();
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.Same(host.Manager.PrimarySite, panel.DockingSite);
                Assert.True(container.IsDisposed);
                Assert.Equal(1, host.Manager.DockingSites.Count);
            }
        }

        [Fact]
        public void FloatAtAPointAndSizeOrARectanglePlacesTheFloatWindowThere()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);
                List<string> events = new List<string>();
                // Records the DockState carried by every changing and changed event, so both can
                // be looked for after the two floats.
                host.Manager.DockingStateChanging += delegate(object sender, DockingChangingEventArgs e) { events.Add("changing " + e.DockState); };
                host.Manager.DockingStateChanged += delegate(object sender, DockingChangedEventArgs e) { events.Add("changed " + e.DockState); };

                // Both overloads must place the window at the given screen point with the given
                // size; for example, A goes to (100,120) with 200x150.
                host.Manager.Float(a, new Point(100, 120), new Size(200, 150));
                host.Manager.Float(b, new Rectangle(300, 200, 220, 160));
                ScreenHost.Pump();

                // Compares against Location plus ClientSize, so the requested size is the inner
                // area of the container and does not include its frame.
                Assert.Equal(new Rectangle(100, 120, 200, 150), new Rectangle(a.DockingSite.HostForm.Location, a.DockingSite.HostForm.ClientSize));
                Assert.Equal(new Rectangle(300, 200, 220, 160), new Rectangle(b.DockingSite.HostForm.Location, b.DockingSite.HostForm.ClientSize));
                Assert.Equal(DockState.Floating, b.DockState);
                Assert.Contains("changing Floating", events);
                Assert.Contains("changed Floating", events);
            }
        }

        [Fact]
        public void DoubleClickingADockedCaptionOrTheMenusFloatingItemFloatsTheWindow()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);
                host.Dock("C", DockPosition.Bottom);
                Point caption = ScreenHost.Center(ScreenHost.Presenter(a).CaptionElement);
                // Two single clicks on the caption centre act as a double-click, which floats the
                // docked panel.
                ScreenHost.Click(caption);
                ScreenHost.Click(caption);
                Assert.Equal(DockState.Floating, a.DockState);
                // With A gone from the left, B's presenter moves to x = 0 in the primary site.
                Assert.Equal(0, ((Control)b.DefaultPresenter).Left);

                Form container = a.DockingSite.HostForm;
                Point location = container.Location;
                // Aims at the vertical midpoint between the container's Top and the top of its
                // ScreenBounds; for example, a Top of 100 and a bounds top of 130 give y = 115.
                Point title = new Point(container.Left + container.Width / 2, (container.Top + ScreenHost.ScreenBounds(container).Top) / 2);
                ScreenHost.DoubleClick(title);
                // Double-clicking there must neither start a drag nor move the container.
                Assert.False(host.Manager.DragManager.Dragging);
                Assert.Equal(location, container.Location);

                b.DockContextMenu.Show(new Point(600, 100));
                ScreenHost.Pump();
                // The menu's default item named Floating floats B too, giving three sites: the
                // primary site and two float containers.
                ScreenHost.Click(b.DockContextMenu.GetDefaultItem("Floating"));
                Assert.Equal(DockState.Floating, b.DockState);
                Assert.Equal(3, host.Manager.DockingSites.Count);
            }
        }

        [Fact]
        public void WindowsTabbedInAFloatWindowShareItUntilTheLastOneCloses()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);
                host.Manager.Float(a);
                // Docks B as a Fill sibling of A inside A's floating site, so both share A's
                // container and its tab strip.
                host.Manager.SetDock(b, a.DockingSite, a, DockPosition.Fill);
                ScreenHost.Pump();
                Form container = a.DockingSite.HostForm;
                Assert.Same(container, b.DockingSite.HostForm);
                Assert.Equal(DockState.Floating, b.DockState);
                Assert.Equal(2, ScreenHost.Presenter(a).TabStripElement.Items.Count);

                // Removing A alone keeps the container shown for B; only removing the last panel
                // disposes it.
                host.Manager.Remove(a);
                ScreenHost.Pump();
                Assert.True(container.Visible);
                host.Manager.Remove(b);
                ScreenHost.Pump();
                Assert.True(container.IsDisposed);
                Assert.Equal(1, host.Manager.DockingSites.Count);
            }
        }

        [Fact]
        public void ResetAndDisposeOfTheManagerCloseTheOpenFloatWindows()
        {
            using (ScreenHost host = new ScreenHost())
            {
                // Each float makes its own container; Reset must close both and leave only the
                // primary site.
                host.Manager.Float(host.Dock("A", DockPosition.Left));
                host.Manager.Float(host.Dock("B", DockPosition.Left));
                ScreenHost.Pump();
                host.Manager.Reset();
                ScreenHost.Pump();
                Assert.Equal(1, host.Manager.DockingSites.Count);
                Assert.Equal(0, FloatContainers());

                host.Manager.Float(host.Dock("C", DockPosition.Left));
                ScreenHost.Pump();
                // Disposing the manager must also close C's container, counted through
                // Application.OpenForms.
                host.Manager.Dispose();
                ScreenHost.Pump();
                Assert.Equal(0, FloatContainers());
            }
        }

        [Fact]
        public void ThePinButtonMovesAWindowToATabOfItsSidesAutoHideStrip()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Dock("Other", DockPosition.Right);
                // The left strip stays hidden until something is pinned to it.
                AutoHideTabStrip strip = host.Strip(DockStyle.Left);
                Assert.False(strip.Visible);

                // Finds the pin button by its element class name inside the panel's caption and
                // clicks it.
                ScreenHost.Click(ScreenHost.FindByClass(ScreenHost.Presenter(panel).CaptionElement, "DockPresenterCaptionButtonPin"));

                Assert.Equal(DockState.AutoHide, panel.DockState);
                Assert.True(strip.Visible);
                Assert.Equal(1, strip.Items.Count);
                TabItem item = (TabItem)strip.Items[0];
                // Each strip TabItem carries its AutoHideTab in Tag, which links it to the panel
                // and to the strip's tab group.
                AutoHideTab tab = (AutoHideTab)item.Tag;
                Assert.Equal("Panel", item.Text);
                Assert.Same(panel, tab.Content);
                Assert.Same(strip.TabGroups[0], tab.AutoHideTabGroup);

                // Show docks the auto-hidden panel again, and the strip, now empty, hides.
                host.Manager.Show(panel);
                ScreenHost.Pump();
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.False(strip.Visible);
            }
        }

        [Fact]
        public void ShowingAGroupWithAHiddenWindowLeavesTheOtherGroupsOfItsStrip()
        {
            using (ScreenHost host = new ScreenHost())
            {
                // Three is pinned first and forms its own group on the left strip.
                host.Manager.Hide(host.Dock("Three", DockPosition.Left), true);
                DockPanel one = host.Dock("One", DockPosition.Left);
                DockPanel two = new DockPanel();
                DockPanel hidden = new DockPanel();
                // Two and hidden are tabbed into One with Fill; hidden is then hidden outright
                // before One's group is pinned as the strip's second group.
                host.Manager.SetDock(two, one, DockPosition.Fill);
                host.Manager.SetDock(hidden, one, DockPosition.Fill);
                host.Manager.Hide(hidden);
                host.Manager.Hide(one, true);
                AutoHideTabStrip strip = host.Strip(DockStyle.Left);
                Assert.Equal(2, strip.TabGroups.Count);

                // Showing One redocks its group: Two becomes Docked, the hidden panel stays
                // Hidden, and only Three's group is left on the strip.
                host.Manager.Show(one);
                ScreenHost.Pump();
                Assert.Equal(DockState.Docked, two.DockState);
                Assert.Equal(DockState.Hidden, hidden.DockState);
                Assert.Equal(1, strip.TabGroups.Count);
                Assert.Equal("Three", strip.Items[0].Text);
            }
        }

        /// <summary>
        /// Counts the open forms that are FloatContainers, so tests can check that none survive
        /// Reset or Dispose.
        /// </summary>
        private static int FloatContainers()
        {
            int count = 0;
            foreach (Form form in Application.OpenForms)
            {
                if (form is FloatContainer)
                {
                    count++;
                }
            }
            return count;
        }

        private static void Wait(int milliseconds)
        {
            // Integer division gives one pump per whole 100 ms: Wait(500) pumps five times, and
            // Wait(50) pumps none.
            for (int i = 0; i < milliseconds / 100; i++)
            {
                ScreenHost.Pump();
            }
        }

        [Fact]
        public void HoveringAStripTabSlidesTheWindowOutUntilTheMouseLeavesAndItsSplitterResizesIt()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Dock("Other", DockPosition.Right);
                // The slid-out width of 200 checked below comes from AutoHideSize.
                panel.AutoHideSize = new Size(200, 200);
                host.Manager.Hide(panel, true);
                ScreenHost.Pump();
                AutoHideTabStrip strip = host.Strip(DockStyle.Left);
                AutoHidePanel popup = host.Manager.AutoHidePanel;

                // Hovering without a click is enough; after the wait the popup must be showing and
                // must be the panel's parent.
                ScreenHost.MoveTo(ScreenHost.Center(strip.Items[0]));
                Wait(500);
                Assert.True(popup.Visible);
                Assert.Same(popup, panel.Parent);
                // The popup sits right of the left strip, 200 wide and as tall as the manager.
                Assert.Equal(new Rectangle(strip.Right, 0, 200, host.Manager.Height), popup.Bounds);

                // The grip point is 3 px inside the popup's right edge at mid height, on its
                // splitter.
                Rectangle grip = popup.RectangleToScreen(new Rectangle(popup.Width - 3, popup.Height / 2, 1, 1));
                ScreenHost.MoveTo(grip.Location);
                Wait(500);
                // Press, drag 50 px right, release: the width grows from 200 to 250 and is written
                // back to AutoHideSize.
                ScreenHost.Button(true);
                ScreenHost.MoveTo(new Point(grip.X + 50, grip.Y));
                ScreenHost.Button(false);
                Assert.Equal(250, popup.Width);
                Assert.Equal(250, panel.AutoHideSize.Width);

                // Moving to a point away from the popup lets it slide back in once the wait has
                // passed.
                ScreenHost.MoveTo(new Point(600, 300));
                Wait(500);
                Assert.False(popup.Visible);
            }
        }

        [Fact]
        public void TheSplitterOfAWindowSlidOutFromTheRightGrowsItAndStopsAtItsMinimumSize()
        {
            using (ScreenHost host = new ScreenHost())
            {
                host.Dock("Other", DockPosition.Left);
                DockPanel panel = host.Dock("Panel", DockPosition.Right);
                panel.AutoHideSize = new Size(200, 200);
                // MinSize of 150 bounds how far the splitter may shrink the window.
                panel.MinSize = 150;
                host.Manager.Hide(panel, true);
                ScreenHost.Pump();
                AutoHidePanel popup = host.Manager.AutoHidePanel;
                ScreenHost.MoveTo(ScreenHost.Center(host.Strip(DockStyle.Right).Items[0]));
                Wait(500);
                Assert.True(popup.Visible);

                // A right-side popup has its grip on its left edge, so -50 grows it from 200 to
                // 250; +150 would leave 100, under MinSize, and the test expects the width to stay
                // at 250.
                foreach (int move in new int[] { -50, 150 })
                {
                    // The grip point is 2 px inside the popup's left edge; it is recomputed on
                    // each pass because the popup's screen position changes as it grows.
                    Rectangle grip = popup.RectangleToScreen(new Rectangle(2, popup.Height / 2, 1, 1));
                    ScreenHost.MoveTo(grip.Location);
                    Wait(500);
                    ScreenHost.Button(true);
                    ScreenHost.MoveTo(new Point(grip.X + move, grip.Y));
                    ScreenHost.Button(false);
                    Assert.Equal(250, popup.Width);
                }
            }
        }

        [Fact]
        public void AClickedStripTabStaysOutUntilAnotherWindowIsClicked()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                DockPanel other = host.Dock("Other", DockPosition.Right);
                host.Manager.Hide(panel, true);
                ScreenHost.Pump();
                AutoHidePanel popup = host.Manager.AutoHidePanel;

                // Unlike a hover, a click keeps the popup out even while the mouse rests over
                // another window.
                ScreenHost.Click(host.Strip(DockStyle.Left).Items[0]);
                Wait(500);
                Assert.True(popup.Visible);
                ScreenHost.MoveTo(ScreenHost.Center(ScreenHost.ScreenBounds(other)));
                Wait(500);
                Assert.True(popup.Visible);

                // Only clicking inside the other window makes the popup slide back in.
                ScreenHost.Click(ScreenHost.Center(ScreenHost.ScreenBounds(other)));
                Assert.False(popup.Visible);
            }
        }

        [Fact]
        public void ThePinButtonOfTheSlidOutWindowDocksItBackWhereItWas()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Dock("Other", DockPosition.Right);
                host.Manager.Hide(panel, true);
                ScreenHost.Pump();
                AutoHideTabStrip strip = host.Strip(DockStyle.Left);
                AutoHidePanel popup = host.Manager.AutoHidePanel;
                ScreenHost.Click(strip.Items[0]);
                Wait(500);

                // The popup's presenter has its own caption pin button; clicking it redocks the
                // panel.
                ScreenHost.Click(ScreenHost.FindByClass(popup.Presenter.DockPresenterElement.CaptionElement, "DockPresenterCaptionButtonPin"));

                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.False(popup.Visible);
                Assert.False(strip.Visible);
                Assert.Equal(0, strip.Items.Count);
                // The panel is docked back on the left: its presenter starts in the left half of
                // the primary site.
                Assert.True(((Control)panel.DefaultPresenter).Left < ((Control)host.Manager.PrimarySite).Width / 2);
            }
        }

        [Fact]
        public void WindowsTabbedTogetherPinAsOneGroupWhoseShownTabIsSelected()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel first = host.Dock("First", DockPosition.Bottom);
                DockPanel second = new DockPanel();
                second.Text = "Second";
                // Second is tabbed into First, so pinning First takes both windows into a single
                // group.
                host.Manager.SetDock(second, first, DockPosition.Fill);
                host.Manager.Hide(first, true);
                ScreenHost.Pump();
                AutoHideTabStrip strip = host.Strip(DockStyle.Bottom);
                AutoHideTab one = (AutoHideTab)strip.Items[0].Tag;
                AutoHideTab two = (AutoHideTab)strip.Items[1].Tag;
                Assert.Equal(DockState.AutoHide, second.DockState);
                Assert.Single(strip.TabGroups);
                Assert.Same(strip.TabGroups[0], one.AutoHideTabGroup);
                Assert.Same(one.AutoHideTabGroup, two.AutoHideTabGroup);

                // Clicking the second strip item shows Second and marks only its tab as Selected.
                ScreenHost.Click(strip.Items[1]);
                Wait(500);
                Assert.Same(second, two.Content);
                Assert.True(two.Selected);
                Assert.False(one.Selected);
            }
        }
    }
}
