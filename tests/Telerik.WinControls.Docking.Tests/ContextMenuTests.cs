/*
 * Opens the DockContextMenu of docked tool windows and of document tabs inside a live ScreenHost
 * and checks which items show, which are checked or disabled, and that choosing Hide or Close
 * changes the window's state. Items are looked up by key through GetDefaultItem, and that key
 * stays the same when LocalizationSettings changes the text shown. Each Show is followed by
 * ScreenHost.Pump before the menu is inspected.
 */
using System.Collections.Generic;
using System.Drawing;
using Telerik.WinControls.UI;
using Xunit;

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// Issue 9: the DockContextMenu of a tool window (opened from its caption) and of a document tab (opened by
    /// right-clicking its tab).
    /// </summary>
    public class ContextMenuTests
    {
        /// <summary>
        /// Collects the texts of the items whose Visibility is Visible, in menu order, leaving out
        /// any item with empty text, so the assertions compare only what a user can read.
        /// </summary>
        private static List<string> VisibleItems(DockContextMenu menu)
        {
            List<string> texts = new List<string>();
            foreach (RadItem item in menu.Items)
            {
                if (item.Visibility == ElementVisibility.Visible && item.Text.Length > 0)
                {
                    texts.Add(item.Text);
                }
            }
            return texts;
        }

        [Fact]
        public void ToolWindowMenuListsTheStatesAndHideHidesTheWindow()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockContextMenu menu = a.DockContextMenu;
                menu.Show(new Point(100, 100));
                ScreenHost.Pump();

                // The expected list fixes both which items show and their order; Dockable is the
                // checked state for a window docked at the left.
                Assert.Equal(new[] { "Floating", "Dockable", "Tabbed Document", "Auto Hide", "Hide" }, VisibleItems(menu));
                Assert.True(menu.GetDefaultItem("Dockable").IsChecked);
                ScreenHost.Click(menu.GetDefaultItem("Hide"));

                Assert.Equal(DockState.Hidden, a.DockState);
            }
        }

        [Fact]
        public void AutoHideIsDisabledWhenHidingIsNotAllowedOrTheWindowIsAlreadyAutoHidden()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);
                // B is hidden with true as the second argument before its menu is opened; its
                // AutoHide item is then expected to be disabled.
                host.Manager.Hide(b, true);
                ScreenHost.Pump();
                b.DockContextMenu.Show(new Point(600, 100));
                ScreenHost.Pump();
                Assert.False(b.DockContextMenu.GetDefaultItem("AutoHide").Enabled);
                // B's menu is closed before A's is opened, so only one menu is up at a time.
                b.DockContextMenu.Hide();

                // Turning AllowHiding off must disable both Hide and AutoHide on A's menu, even
                // though A itself is docked normally.
                host.Manager.AllowHiding = false;
                a.DockContextMenu.Show(new Point(100, 100));
                ScreenHost.Pump();
                Assert.False(a.DockContextMenu.GetDefaultItem("AutoHide").Enabled);
                Assert.False(a.DockContextMenu.GetDefaultItem("Hide").Enabled);
            }
        }

        [Fact]
        public void DocumentTabMenuListsTheDocumentCommandsAndCloseClosesTheDocument()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DocumentPane d1 = host.Document("D1");
                DocumentPane d2 = host.Document("D2");
                DockContextMenu menu = d1.DockContextMenu;
                // D1's tab is not the selected one: the right press selects it (issue 17).
                ScreenHost.MoveTo(ScreenHost.Center(d1.DockableTab));
                // A press and a release with the same button argument 3 over D1's tab; the menu
                // this opens is D1's DockContextMenu, held in the variable taken before the press.
                ScreenHost.Button(true, 3);
                ScreenHost.Button(false, 3);

                // A document tab offers the document commands instead of the tool-window states.
                Assert.Equal(new[] { "Close", "Close All But This", "New Horizontal Tab Group", "New Vertical Tab Group" }, VisibleItems(menu));
                ScreenHost.Click(menu.GetDefaultItem("Close"));

                // Close removes only D1, leaving D2 as the sole document.
                Assert.Equal(1, host.Manager.Documents.Count);
                Assert.Same(d2, host.Manager.Documents[0]);
            }
        }

        [Fact]
        public void ChangedLocalizationTextRenamesTheOpenMenusItem()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                a.DockContextMenu.Show(new Point(100, 100));
                ScreenHost.Pump();

                // The texts are changed while the menu is open, and the keys "Close" and "Hide"
                // must still find the renamed items.
                host.Manager.LocalizationSettings.CloseText = "Schliessen";
                host.Manager.LocalizationSettings.HideText = "Ausblenden";

                Assert.Equal("Schliessen", a.DockContextMenu.GetDefaultItem("Close").Text);
                Assert.Equal("Ausblenden", a.DockContextMenu.GetDefaultItem("Hide").Text);
            }
        }

        [Fact]
        public void TdiContextMenuVisibleFalseLeavesTheDocumentMenuEmpty()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DocumentPane d1 = host.Document("D1");
                // Both settings are applied before Show; with TdiContextMenuVisible off, the
                // tab-context menu shows no item with text at all.
                host.Manager.TdiContextMenuVisible = false;
                d1.DockContextMenu.TdiContextMenuMode = TdiContextMenuMode.TabContext;
                d1.DockContextMenu.Show(new Point(300, 100));
                ScreenHost.Pump();

                Assert.Empty(VisibleItems(d1.DockContextMenu));
            }
        }
    }
}
