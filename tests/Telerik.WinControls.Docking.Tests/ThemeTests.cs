/*
 * Switches DockingManager.ThemeName between a named theme and the empty string and reads back
 * element back colours, caption glyph pixels and tab text colours to check that presenters,
 * auto-hide tabs and the auto-hide popup take on the theme and return to the defaults. A
 * BreezeExtendedTheme is created and discarded before each host is built, and the tests rely on
 * that construction alone to make the theme name usable. Colours are compared as ARGB integers, so
 * alpha counts as well.
 */
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;
using Xunit;

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// Issue 12, themes: the BreezeExtended theme component and DockingManager.ThemeName, as a host form uses them.
    /// </summary>
    public class ThemeTests
    {
        /// <summary>
        /// FindByClass returns null for a missing class, so an absent element shows up here as a
        /// NullReferenceException rather than a colour mismatch.
        /// </summary>
        private static int Fill(RadElement element, string className)
        {
            return ScreenHost.FindByClass(element, className).BackColor.ToArgb();
        }

        // The colour of the close glyph the caption shows (the middle of its cross).
        private static int CloseGlyph(DockPresenterElement presenter)
        {
            CaptionButton close = (CaptionButton)ScreenHost.FindByClass(presenter.CaptionElement, "DockPresenterCaptionButtonClose");
            // Reads the glyph bitmap at (5,5); the image must be a Bitmap and at least 6 by 6
            // pixels.
            return ((Bitmap)close.Image).GetPixel(5, 5).ToArgb();
        }

        [Fact]
        public void BreezeExtendedRestylesThePresentersAndTheDefaultComesBack()
        {
            new BreezeExtendedTheme();
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                // Setting the theme between the two Dock calls covers both a presenter that
                // existed beforehand and one created afterwards.
                host.Manager.ThemeName = "BreezeExtended";
                DockPanel later = host.Dock("Later", DockPosition.Right);
                // Clicking the first panel's caption is what sets its caption fill apart from the
                // later panel's, which is never clicked.
                ScreenHost.Click(ScreenHost.Presenter(panel).CaptionElement);
                DockPresenterElement presenter = ScreenHost.Presenter(panel);

                Assert.Equal(Color.FromArgb(0xEE, 0xF0, 0xF3).ToArgb(), Fill(presenter, "DockPresenterElementFill"));
                Assert.Equal(Color.FromArgb(0xCD, 0xE6, 0xF7).ToArgb(), Fill(presenter.CaptionElement, "DockPresenterCaptionFill"));
                Assert.Equal(Color.FromArgb(0x1E, 0x5A, 0x8C).ToArgb(), CloseGlyph(presenter));
                Assert.Equal(Color.FromArgb(0xEE, 0xF0, 0xF3).ToArgb(), Fill(ScreenHost.Presenter(later), "DockPresenterElementFill"));
                Assert.Equal(Color.FromArgb(0xF7, 0xF8, 0xFA).ToArgb(), Fill(ScreenHost.Presenter(later).CaptionElement, "DockPresenterCaptionFill"));

                // An empty name has to restore the default look on elements that were already
                // restyled, not only on new ones.
                host.Manager.ThemeName = "";

                Assert.Equal(Color.FromArgb(0xC3, 0xD5, 0xEE).ToArgb(), Fill(presenter, "DockPresenterElementFill"));
                Assert.Equal(Color.FromArgb(0xFF, 0xE7, 0xA2).ToArgb(), Fill(presenter.CaptionElement, "DockPresenterCaptionFill"));
                Assert.Equal(Color.FromArgb(0x15, 0x42, 0x8B).ToArgb(), CloseGlyph(presenter));
                Assert.Equal(Color.FromArgb(0xC3, 0xD5, 0xEE).ToArgb(), Fill(ScreenHost.Presenter(later), "DockPresenterElementFill"));
            }
        }

        [Fact]
        public void TheAutoHideStripAndPopupFollowTheThemeName()
        {
            new BreezeExtendedTheme();
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel panel = host.Dock("Panel", DockPosition.Left);
                host.Dock("Other", DockPosition.Right);
                // Clicking the pin button moves the panel into the left auto-hide strip, where it
                // becomes the strip's first tab item.
                ScreenHost.Click(ScreenHost.FindByClass(ScreenHost.Presenter(panel).CaptionElement, "DockPresenterCaptionButtonPin"));
                TabItem tab = (TabItem)host.Strip(DockStyle.Left).Items[0];
                // Kept before any theme is applied so the reset can be compared with the default
                // text colour itself rather than a fixed value.
                Color defaultText = tab.ForeColor;

                host.Manager.ThemeName = "BreezeExtended";

                Assert.Equal(Color.FromArgb(0x1E, 0x5A, 0x8C).ToArgb(), tab.ForeColor.ToArgb());
                Assert.Equal(Color.FromArgb(0xEE, 0xF0, 0xF3).ToArgb(), Fill(host.Manager.AutoHidePanel.Presenter.DockPresenterElement, "DockPresenterElementFill"));

                host.Manager.ThemeName = "";

                Assert.Equal(defaultText, tab.ForeColor);
                Assert.Equal(Color.FromArgb(0xC3, 0xD5, 0xEE).ToArgb(), Fill(host.Manager.AutoHidePanel.Presenter.DockPresenterElement, "DockPresenterElementFill"));
            }
        }

        [Fact]
        public void TheThemeDesignerGetsThePresenterPreview()
        {
            using (Panel surface = new Panel())
            {
                // The design-time data is given a real Panel as its surface and must return
                // exactly one preview.
                Assert.Single(new DockPresenterDesignTimeData().GetThemeDesignedControls(surface));
            }
        }
    }
}
