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
            using (Host host = new Host())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Manager.Float(panel);
                Host.Pump();

                FloatContainer container = (FloatContainer)panel.DockingSite.HostForm;
                Assert.Equal(DockState.Floating, panel.DockState);
                Assert.Equal(DockingSiteType.FloatingContainerSite, panel.DockingSite.DockingSiteType);
                Assert.Same(host.Form, container.Owner);
                Assert.True(container.Visible);
                Assert.Equal("Panel", container.Text);
                Assert.Equal(2, host.Manager.DockingSites.Count);

                host.Manager.SetDock(panel, DockPosition.Right);
                Host.Pump();
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.Same(host.Manager.PrimarySite, panel.DockingSite);
                Assert.True(container.IsDisposed);
                Assert.Equal(1, host.Manager.DockingSites.Count);
            }
        }

        [Fact]
        public void ClosingAFloatContainerTakesItsSiteFromTheManager()
        {
            using (Host host = new Host())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Manager.Float(panel);
                Host.Pump();

                panel.DockingSite.HostForm.Close();
                Host.Pump();
                Assert.Equal(1, host.Manager.DockingSites.Count);
            }
        }

        [Fact]
        public void ThePinButtonMovesAWindowToATabOfItsSidesAutoHideStrip()
        {
            using (Host host = new Host())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Dock("Other", DockPosition.Right);
                AutoHideTabStrip strip = null;
                foreach (Control control in host.Manager.Controls)
                {
                    if (control is AutoHideTabStrip && control.Dock == DockStyle.Left)
                    {
                        strip = (AutoHideTabStrip)control;
                    }
                }
                Assert.False(strip.Visible);

                host.Click(Host.FindByClass(Host.Presenter(panel).CaptionElement, "DockPresenterCaptionButtonPin"));

                Assert.Equal(DockState.AutoHide, panel.DockState);
                Assert.True(strip.Visible);
                Assert.Equal(1, strip.Items.Count);
                TabItem item = (TabItem)strip.Items[0];
                AutoHideTab tab = (AutoHideTab)item.Tag;
                Assert.Equal("Panel", item.Text);
                Assert.Same(panel, tab.Content);
                Assert.Same(strip.TabGroups[0], tab.AutoHideTabGroup);

                host.Manager.Show(panel);
                Host.Pump();
                Assert.Equal(DockState.Docked, panel.DockState);
                Assert.False(strip.Visible);
            }
        }
    }
}
