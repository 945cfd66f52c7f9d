/*
 * Drives the docking manager's quick navigator through real Ctrl and Tab key events and mouse
 * clicks, then checks the open selector form and which dockable the primary site reports as
 * active. Every test builds the same host of two docked panels and one document with the pointer
 * parked at the form's middle. Control is pressed by PressControlTab and held, so the selector
 * stays open until a test releases Control itself. OpenSelector returning null is how a test sees
 * that the selector has closed.
 */
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Docking.Assistance;
using Telerik.WinControls.Themes.Design;
using Xunit;

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// Issue 10: Ctrl+Tab over the host form opens the quick navigator of the DockingManager.
    /// </summary>
    public class QuickNavigatorTests
    {
        /// <summary>
        /// Scans every open form for a visible DefaultDockableSelector; null means none is showing,
        /// so closing and never opening read the same.
        /// </summary>
        private static DefaultDockableSelector OpenSelector()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is DefaultDockableSelector && form.Visible)
                {
                    return (DefaultDockableSelector)form;
                }
            }
            return null;
        }

        /// <summary>
        /// Expects the selector form's first child control to be the RadDockableSelector; any other
        /// first child makes the cast throw.
        /// </summary>
        private static RadDockableSelector Content(Form selector)
        {
            return (RadDockableSelector)selector.Controls[0];
        }

        /// <summary>
        /// The form spans (0,0) to (800,600), so (400,300) is its middle; moving the pointer there
        /// keeps it at a known place before any key goes out.
        /// </summary>
        private static ScreenHost HostWithWindows()
        {
            ScreenHost host = new ScreenHost();
            host.Dock("A", DockPosition.Left).Description = "tool A";
            host.Dock("B", DockPosition.Right).Description = "tool B";
            host.Document("D1").Description = "document 1";
            ScreenHost.MoveTo(new Point(400, 300));
            return host;
        }

        /// <summary>
        /// Tab goes down and up but Control is left held, which keeps the selector open for the
        /// caller to work with.
        /// </summary>
        private static void PressControlTab()
        {
            ScreenHost.Key(ScreenHost.ControlKey, true);
            ScreenHost.Key(ScreenHost.TabKey, true);
            ScreenHost.Key(ScreenHost.TabKey, false);
        }

        [Fact]
        public void ControlTabListsTheWindowsTabMovesAndReleasingControlActivates()
        {
            using (ScreenHost host = HostWithWindows())
            {
                // Activating the third managed dockable gives the selector a known starting
                // choice.
                IDockable a = host.Manager.PrimarySite.ManagedDockables[2];
                a.Activate();
                ScreenHost.Pump();

                PressControlTab();
                RadDockableSelector selector = Content(OpenSelector());
                // Three items: the two docked panels and the one document.
                Assert.Equal(3, selector.List.Items.Count);
                Assert.Same(a, selector.List.SelectedItem.Tag);
                Assert.Equal(a.Text, selector.Description.Title);
                Assert.Equal(a.Description, selector.Description.Description);

                // A second Tab, with Control still held, moves the selection away from the window
                // that was active.
                ScreenHost.Key(ScreenHost.TabKey, true);
                ScreenHost.Key(ScreenHost.TabKey, false);
                IDockable next = (IDockable)selector.List.SelectedItem.Tag;
                Assert.NotSame(a, next);
                // Letting go of Control is what closes the selector and activates the window it
                // has selected.
                ScreenHost.Key(ScreenHost.ControlKey, false);

                Assert.Null(OpenSelector());
                Assert.Same(next, host.Manager.PrimarySite.Active);
            }
        }

        [Fact]
        public void ClickingAnItemActivatesItsWindow()
        {
            using (ScreenHost host = HostWithWindows())
            {
                PressControlTab();
                DefaultDockableSelector form = OpenSelector();
                RadDockableSelector selector = Content(form);
                // The second list item, whose Tag is the dockable that clicking it should
                // activate.
                RadItem item = selector.List.Items[1];
                ScreenHost.Click(item);
                ScreenHost.Key(ScreenHost.ControlKey, false);

                Assert.Null(OpenSelector());
                Assert.Same(item.Tag, host.Manager.PrimarySite.Active);
            }
        }

        [Fact]
        public void ClickOutsideClosesTheSelectorWithoutActivating()
        {
            using (ScreenHost host = HostWithWindows())
            {
                IDockable active = host.Manager.PrimarySite.Active;
                PressControlTab();
                Assert.NotNull(OpenSelector());

                // Clicks the form's middle, which this test takes to lie outside the selector; the
                // active window must stay as it was.
                ScreenHost.Click(new Point(400, 300));
                ScreenHost.Key(ScreenHost.ControlKey, false);

                Assert.Null(OpenSelector());
                Assert.Same(active, host.Manager.PrimarySite.Active);
            }
        }

        [Fact]
        public void WithoutQuickNavigatorControlTabOpensNothing()
        {
            using (ScreenHost host = HostWithWindows())
            {
                host.Manager.UseQuickNavigator = false;
                PressControlTab();
                ScreenHost.Key(ScreenHost.ControlKey, false);

                Assert.Null(OpenSelector());
            }
        }

        [Fact]
        public void DesignTimeDataPreviewsTheSelector()
        {
            // A null argument still has to yield exactly one preview.
            ControlStyleBuilderInfoList previews = new RadDockableSelectorDesignTimeData().GetThemeDesignedControls(null);
            Assert.Single(previews);
        }
    }
}
