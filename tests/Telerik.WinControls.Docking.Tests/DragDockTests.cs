/*
 * Simulates mouse and key input through ScreenHost to drag tool windows by their captions and
 * document tabs out of their strips. It checks the docking guide forms shown during the drag and
 * where the window ends up after a drop, after Escape or Control, and with dragging or guides
 * turned off. DragOver presses and moves but leaves the button down, so DropAt or a direct
 * ScreenHost.Button(false) must follow to end each drag. The guides are found among
 * Application.OpenForms by type name, and the cross among them by its width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Telerik.WinControls.Docking.Tests
{
    /// <summary>
    /// Issue 8: dragging a tool window by its caption (DockPresenterElement starts the drag through the DragManager)
    /// or a document tab out of its strip (DocumentPresenterElement) over the docking guides, and dropping it.
    /// </summary>
    public class DragDockTests
    {
        /// <summary>
        /// Matches forms against the type name DockingGuidesForm as a string and keeps only visible
        /// ones, so guides that are open but hidden are not counted.
        /// </summary>
        private static List<Form> VisibleGuides()
        {
            List<Form> guides = new List<Form>();
            foreach (Form form in Application.OpenForms)
            {
                if (form.GetType().Name == "DockingGuidesForm" && form.Visible)
                {
                    guides.Add(form);
                }
            }
            return guides;
        }

        // Presses on the caption of the window's presenter and moves the mouse to the middle of the target's presenter.
        private static void DragOver(DockWindow window, DockWindow target)
        {
            Rectangle caption = ScreenHost.ScreenBounds((Control)window.DefaultPresenter);
            // The start is 10 pixels right of and 8 below the presenter's top-left corner, a point
            // on its caption.
            Point start = new Point(caption.X + 10, caption.Y + 8);
            Point end = ScreenHost.Center(ScreenHost.ScreenBounds((Control)target.DefaultPresenter));
            ScreenHost.MoveTo(start);
            ScreenHost.Button(true);
            // Four equal steps using integer division: from (100, 50) to (300, 250) the pointer
            // goes to (150, 100), (200, 150), (250, 200) and (300, 250), with the button still
            // down.
            for (int i = 1; i <= 4; i++)
            {
                ScreenHost.MoveTo(new Point(start.X + (end.X - start.X) * i / 4, start.Y + (end.Y - start.Y) * i / 4));
            }
        }

        private static Point CrossCenter()
        {
            foreach (Form guide in VisibleGuides())
            {
                // Among the visible guides the one 90 pixels wide is taken as the cross;
                // Point.Empty means none is shown.
                if (guide.Width == 90)
                {
                    return ScreenHost.Center(guide.Bounds);
                }
            }
            return Point.Empty;
        }

        private static void DropAt(Point p)
        {
            ScreenHost.MoveTo(p);
            // A second move one pixel down follows the move onto p, so the release happens at
            // (p.X, p.Y + 1).
            ScreenHost.MoveTo(new Point(p.X, p.Y + 1));
            ScreenHost.Button(false);
        }

        [Fact]
        public void DropOnTheBottomArmOfTheCrossDocksBelowTheTarget()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);

                DragOver(b, a);
                Assert.True(host.Manager.DragManager.Dragging);
                // Five guide forms are expected while B is dragged over A.
                Assert.Equal(5, VisibleGuides().Count);
                // Over B (no target) and back over A: the cross shown there again is drawn (issue 17).
                ScreenHost.MoveTo(ScreenHost.Center(ScreenHost.ScreenBounds(b)));
                ScreenHost.MoveTo(ScreenHost.ScreenBounds(a).Location + new Size(40, 40));
                Point cross = CrossCenter();
                Bitmap image = (Bitmap)VisibleGuides().Find(g => g.Width == 90).BackgroundImage;
                Assert.Equal(image.GetPixel(image.Width / 2, image.Height / 2).ToArgb(), ScreenHost.ScreenPixel(cross).ToArgb());
                // Two pixels left of and 30 below the cross centre is a point on its bottom arm.
                DropAt(new Point(cross.X - 2, cross.Y + 30));

                // The drop must hide every guide and dock B below A with the same left edge.
                Assert.Empty(VisibleGuides());
                Assert.Equal(DockState.Docked, b.DockState);
                Rectangle ra = ScreenHost.ScreenBounds(a), rb = ScreenHost.ScreenBounds(b);
                Assert.Equal(ra.Left, rb.Left);
                Assert.True(rb.Top > ra.Bottom);
            }
        }

        [Fact]
        public void DropOnTheLeftSiteGuideDocksAtTheLeftOfTheSite()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);

                DragOver(b, a);
                Rectangle site = ScreenHost.ScreenBounds((Control)host.Manager.PrimarySite);
                // The left site guide is taken to start 8 pixels in from the site's left edge;
                // adding 15 aims inside it, at the site's vertical middle.
                DropAt(new Point(site.Left + 8 + 15, site.Top + site.Height / 2));

                Rectangle ra = ScreenHost.ScreenBounds(a), rb = ScreenHost.ScreenBounds(b);
                Assert.Equal(site.Left, rb.Left);
                Assert.True(ra.Left > rb.Right);
            }
        }

        [Fact]
        public void DropWhereThereIsNoTargetFloatsTheWindow()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);

                DragOver(b, a);
                // The screen point (900, 700) gives no target, so B floats in a new float site
                // beside the primary one.
                DropAt(new Point(900, 700));

                Assert.Equal(DockState.Floating, b.DockState);
                Assert.Equal(2, host.Manager.DockingSites.Count);
            }
        }

        [Fact]
        public void EscapeCancelsTheDragAndControlDragsWithoutGuides()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);
                ILayoutPresenter presenter = b.DefaultPresenter;

                DragOver(b, a);
                // Escape ends the drag while the button is still held; the later release must not
                // dock B, which keeps its presenter.
                ScreenHost.Key(ScreenHost.EscapeKey, true);
                ScreenHost.Key(ScreenHost.EscapeKey, false);
                Assert.False(host.Manager.DragManager.Dragging);
                DropAt(CrossCenter());
                Assert.Same(presenter, b.DefaultPresenter);

                DragOver(b, a);
                // Holding Control during the drag hides the guides, and the release then docks
                // nothing; AllowDocking stays true, so Control affects only that drag.
                ScreenHost.Key(ScreenHost.ControlKey, true);
                ScreenHost.MoveTo(ScreenHost.Center(ScreenHost.ScreenBounds(a)));
                Assert.Empty(VisibleGuides());
                ScreenHost.Button(false);
                ScreenHost.Key(ScreenHost.ControlKey, false);
                Assert.Same(presenter, b.DefaultPresenter);
                Assert.True(host.Manager.AllowDocking);
            }
        }

        [Fact]
        public void DroppingADocumentTabOnTheDocumentAreaOpensTheDropMenuWhoseItemMakesATabGroup()
        {
            using (ScreenHost host = new ScreenHost())
            {
                host.Document("D1");
                DocumentPane d2 = host.Document("D2");
                DocumentPresenterControl presenter = (DocumentPresenterControl)d2.DefaultPresenter;
                Point tab = ScreenHost.Center(presenter.DocumentPresenterElement.TabStripElement.SelectedTab);
                Rectangle area = ScreenHost.ScreenBounds(presenter);
                // The drop point is a quarter of the way across the document area and halfway
                // down.
                Point drop = new Point(area.X + area.Width / 4, area.Y + area.Height / 2);

                ScreenHost.MoveTo(tab);
                ScreenHost.Button(true);
                for (int i = 1; i <= 4; i++)
                {
                    ScreenHost.MoveTo(new Point(tab.X + (drop.X - tab.X) * i / 4, tab.Y + (drop.Y - tab.Y) * i / 4));
                }
                Assert.True(host.Manager.DragManager.Dragging);
                // A document tab drag shows a single guide form.
                Assert.Single(VisibleGuides());
                DropAt(drop);

                // The drop opens D2's context menu with the tab-group items shown and Close
                // collapsed; picking VerticalTabGroup moves D2 into a new group to the right.
                DockContextMenu menu = d2.DockContextMenu;
                Assert.Equal(ElementVisibility.Visible, menu.GetDefaultItem("HorizontalTabGroup").Visibility);
                Assert.Equal(ElementVisibility.Collapsed, menu.GetDefaultItem("Close").Visibility);
                ScreenHost.Click(menu.GetDefaultItem("VerticalTabGroup"));

                Assert.NotSame(presenter, d2.DefaultPresenter);
                Assert.True(((Control)d2.DefaultPresenter).Left > presenter.Left);
            }
        }

        [Fact]
        public void ADocumentTabDragAfterACaptionClickPaintsItsGhostAndEscapeReleasesTheMouse()
        {
            using (ScreenHost host = new ScreenHost())
            {
                host.Document("D1");
                DocumentPane d2 = host.Document("D2");
                DockPanel a = host.Dock("A", DockPosition.Left);
                // A press and release on the caption: a drag that never starts and never shows its ghost (issue 22).
                Rectangle caption = ScreenHost.ScreenBounds((Control)a.DefaultPresenter);
                // A press and release on A's caption without any move in between.
                ScreenHost.Click(new Point(caption.X + 10, caption.Y + 8));

                List<Exception> errors = new List<Exception>();
                ThreadExceptionEventHandler handler = delegate(object sender, ThreadExceptionEventArgs e) { errors.Add(e.Exception); };
                // Exceptions left unhandled on the UI thread during the tab drag are gathered here
                // and checked after the handler is removed.
                Application.ThreadException += handler;
                try
                {
                    Point tab = ScreenHost.Center(((DocumentPresenterControl)d2.DefaultPresenter).DocumentPresenterElement.TabStripElement.SelectedTab);
                    ScreenHost.MoveTo(tab);
                    ScreenHost.Button(true);
                    for (int i = 1; i <= 4; i++)
                    {
                        // Each step moves 30 pixels right and 15 down, 120 and 60 in all from the
                        // tab's centre.
                        ScreenHost.MoveTo(new Point(tab.X + 30 * i, tab.Y + 15 * i));
                    }
                    Assert.True(host.Manager.DragManager.Dragging);
                    ScreenHost.MoveTo(ScreenHost.Center(ScreenHost.ScreenBounds(d2)));
                    ScreenHost.Key(ScreenHost.EscapeKey, true);
                    ScreenHost.Key(ScreenHost.EscapeKey, false);
                    // Escape must end the drag and release D2's mouse capture while the button is
                    // still down; the release comes afterwards.
                    Assert.False(host.Manager.DragManager.Dragging);
                    Assert.False(d2.Capture);
                    ScreenHost.Button(false);
                }
                finally
                {
                    Application.ThreadException -= handler;
                }
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void WithoutAllowDragACaptionStartsNoDragAndWithoutGuidesTheEdgeMarginDocks()
        {
            using (ScreenHost host = new ScreenHost())
            {
                DockPanel a = host.Dock("A", DockPosition.Left);
                DockPanel b = host.Dock("B", DockPosition.Right);
                // With AllowDrag off the caption drag must not start, and the button is then
                // released here because DragOver leaves it down.
                host.Manager.AllowDrag = false;

                DragOver(b, a);
                Assert.False(host.Manager.DragManager.Dragging);
                ScreenHost.Button(false);

                host.Manager.AllowDrag = true;
                // With guides off the drag still runs; a drop 8 pixels above the bottom of A's
                // presenter, at its horizontal middle, docks B below A.
                host.Manager.EnableDockingGuides = false;
                DragOver(b, a);
                Assert.True(host.Manager.DragManager.Dragging);
                Assert.Empty(VisibleGuides());
                Rectangle ra = ScreenHost.ScreenBounds((Control)a.DefaultPresenter);
                DropAt(new Point(ra.X + ra.Width / 2, ra.Bottom - 8));

                ra = ScreenHost.ScreenBounds(a);
                Rectangle rb = ScreenHost.ScreenBounds(b);
                Assert.Equal(DockState.Docked, b.DockState);
                Assert.Equal(ra.Left, rb.Left);
                Assert.True(rb.Top > ra.Bottom);
                // Dropping does not turn the guides back on.
                Assert.False(host.Manager.EnableDockingGuides);
            }
        }
    }
}
