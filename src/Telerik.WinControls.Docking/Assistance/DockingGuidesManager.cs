/*
 * Positions and tracks the floating guide windows shown while a window is dragged for docking.
 * Five DockingGuidesForm windows are created lazily, one per entry of Positions. The first four
 * sit inside the primary site's screen rectangle, one at each edge, and the fifth (Fill) is
 * centred over the dock target that the DragDockManager reports. ProcessDockingGuides is the step
 * run on each move: it creates the forms if needed, shows the host guides, and moves the fifth
 * form when the mouse is off every guide and the target has changed. DockingGuidesInfo and
 * GetDockingPosition report which visible form the mouse is over, and HideDockingGuides and
 * Dispose take the forms down.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Telerik.WinControls.Docking.Assistance
{
    /// <summary>
    /// The docking guides of a drag: four host guides at the left, top, right and bottom of the primary docking
    /// site, and the centre cross over the dock target under the mouse. Tells which guide the mouse is over.
    /// </summary>
    internal class DockingGuidesManager : IDisposable
    {
        /// <summary>
        /// Gap in pixels between a host guide and the edge of the primary site's client area that
        /// it sits against.
        /// </summary>
        private const int HostGuideMargin = 8;
        /// <summary>
        /// Host guides are at indices 0 to 3 of guides and the target guide is at index 4,
        /// following the order of Positions.
        /// </summary>
        private const int HostGuideCount = 4;
        /// <summary>
        /// This order fixes the index of each form in guides: the host loops stop before
        /// HostGuideCount, and TargetGuide relies on Fill being last.
        /// </summary>
        private static readonly DockPosition[] Positions = { DockPosition.Left, DockPosition.Top, DockPosition.Right, DockPosition.Bottom, DockPosition.Fill };

        private DockingManager manager;
        private DragDockManager dragManager;
        private DockingGuidesForm[] guides;
        /// <summary>
        /// The dock target that the fifth form is currently centred over. ProcessDockingGuides
        /// compares it with TargetUnderMouse to decide when to move the form, and hiding the target
        /// guides clears it.
        /// </summary>
        private IDockTarget target;
        /// <summary>
        /// Stored so that forms created later by CreateGuide get the same theme as the ones already
        /// made.
        /// </summary>
        private string themeName = string.Empty;

        public DockingGuidesManager(DockingManager manager, DragDockManager dragManager)
        {
            this.manager = manager;
            this.dragManager = dragManager;
        }

        public string ThemeName
        {
            get { return this.themeName; }
            set
            {
                this.themeName = value;
                // Before InitializeDockingGuides there are no forms, so the value is only stored
                // here and applied when the forms are created.
                if (this.guides != null)
                {
                    foreach (DockingGuidesForm guide in this.guides)
                    {
                        guide.radDockingGuidesControl1.ThemeName = value;
                    }
                }
            }
        }

        /// <summary>
        /// The guide position under the mouse with its target (null for the host guides), or null when the mouse
        /// is not over a guide.
        /// </summary>
        public DockingGuidesInfo DockingGuidesInfo
        {
            get
            {
                DockPosition position = this.GetDockingPosition();
                if (position == DockPosition.Default)
                {
                    return null;
                }

                // A target is reported only when the mouse is over the fifth form; a host guide
                // yields a null target.
                return new DockingGuidesInfo(position, IsMouseOver(this.TargetGuide) ? this.target : null);
            }
        }

        public void InitializeDockingGuides()
        {
            // Creates the forms only once, so later calls keep the existing windows.
            if (this.guides == null)
            {
                this.guides = new DockingGuidesForm[Positions.Length];
                for (int i = 0; i < Positions.Length; i++)
                {
                    this.guides[i] = this.CreateGuide(Positions[i]);
                }
            }
        }

        private DockingGuidesForm TargetGuide
        {
            get { return this.guides[HostGuideCount]; }
        }

        private DockingGuidesForm CreateGuide(DockPosition position)
        {
            DockingGuidesForm guide = new DockingGuidesForm(position);
            guide.radDockingGuidesControl1.ThemeName = this.themeName;
            guide.TopMost = true;
            return guide;
        }

        /// <summary>
        /// Shows the host guides and moves the centre cross to the target under the mouse.
        /// </summary>
        public void ProcessDockingGuides()
        {
            // Creates the forms on demand, so callers need not call InitializeDockingGuides first.
            this.InitializeDockingGuides();
            if (!this.IsDisplayingGuides(DockingGuidesType.HostGuides))
            {
                this.ShowDockingGuides(DockingGuidesType.HostGuides);
            }

            // The cross moves only while the mouse is off every guide, so it stays in place while
            // the user moves onto it. Hiding first clears target and the form, so a new target
            // that is not a Control leaves no stale cross on screen.
            if (this.GetDockingPosition() == DockPosition.Default && this.TargetUnderMouse != this.target)
            {
                this.HideDockingGuides(DockingGuidesType.TargetGuides);
                this.ShowDockingGuides(DockingGuidesType.TargetGuides);
            }
        }

        private IDockTarget TargetUnderMouse
        {
            // DefaultDockTarget is null when nothing dockable is under the mouse; the result is
            // then null, which differs from a stored target and hides the cross.
            get { return this.dragManager.DefaultDockTarget != null ? this.dragManager.DefaultDockTarget.DockTarget : null; }
        }

        public void ShowDockingGuides(DockingGuidesType type)
        {
            if ((type & DockingGuidesType.HostGuides) == DockingGuidesType.HostGuides)
            {
                Control site = (Control)this.manager.PrimarySite;
                Rectangle bounds = site.RectangleToScreen(site.ClientRectangle);
                for (int i = 0; i < HostGuideCount; i++)
                {
                    DockingGuidesForm guide = this.guides[i];
                    // Each guide starts centred in the site, and the switch then overrides only
                    // the axis fixed by its side. The Left guide, for example, keeps its centred Y
                    // and gets X = bounds.Left + 8.
                    Point location = CenterIn(bounds, guide);
                    switch (Positions[i])
                    {
                        case DockPosition.Left:
                            location.X = bounds.Left + HostGuideMargin;
                            break;
                        case DockPosition.Top:
                            location.Y = bounds.Top + HostGuideMargin;
                            break;
                        case DockPosition.Right:
                            // For example, with a site spanning screen X 100 to 600 and a guide 32
                            // pixels wide, X = 600 - 8 - 32 = 560, so the guide's right edge lies
                            // 8 pixels inside the site.
                            location.X = bounds.Right - HostGuideMargin - guide.Width;
                            break;
                        case DockPosition.Bottom:
                            location.Y = bounds.Bottom - HostGuideMargin - guide.Height;
                            break;
                    }

                    this.ShowGuide(guide, location);
                }
            }

            if ((type & DockingGuidesType.TargetGuides) == DockingGuidesType.TargetGuides)
            {
                // target is stored even when it is not a Control, so ProcessDockingGuides does not
                // hide and reshow the guides again for the same target.
                this.target = this.TargetUnderMouse;
                Control control = this.target as Control;
                // Only a Control target has screen bounds to centre on; any other target gets no
                // cross.
                if (control != null)
                {
                    this.ShowGuide(this.TargetGuide, CenterIn(control.RectangleToScreen(control.ClientRectangle), this.TargetGuide));
                }
            }
        }

        private static Point CenterIn(Rectangle bounds, DockingGuidesForm guide)
        {
            // For example, bounds (100, 50, 400, 300) and a 100x80 guide give (100 + 150, 50 +
            // 110) = (250, 160); integer division drops half a pixel when the difference is odd.
            return new Point(bounds.X + (bounds.Width - guide.Width) / 2, bounds.Y + (bounds.Height - guide.Height) / 2);
        }

        private void ShowGuide(DockingGuidesForm guide, Point location)
        {
            // SetWindowPos moves the window, raises it to the top of the z-order and shows it
            // without activating it. Visible is then set only when it is still false, and Refresh
            // repaints the form at its new position.
            SafeNativeMethods.SetWindowPos(new HandleRef(this, guide.Handle), NativeMethods.HWND_TOP, location.X, location.Y, guide.Width, guide.Height,
                NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_SHOWWINDOW);
            if (!guide.Visible)
            {
                guide.Visible = true;
            }

            guide.Refresh();
        }

        public void HideDockingGuides(DockingGuidesType type)
        {
            // There is nothing to hide before the forms are created.
            if (this.guides == null)
            {
                return;
            }

            if ((type & DockingGuidesType.HostGuides) == DockingGuidesType.HostGuides)
            {
                for (int i = 0; i < HostGuideCount; i++)
                {
                    this.guides[i].Visible = false;
                }
            }

            if ((type & DockingGuidesType.TargetGuides) == DockingGuidesType.TargetGuides)
            {
                this.TargetGuide.Visible = false;
                // Clearing target makes the next ProcessDockingGuides treat any target under the
                // mouse as a new one.
                this.target = null;
            }
        }

        public bool IsDisplayingGuides(DockingGuidesType type)
        {
            // A flag that is not in type always passes, and a requested flag needs its form
            // visible. Host guides are checked through the first form only, because Show and Hide
            // always change all four together. Asking for both flags needs both kinds of guide
            // visible.
            return ((type & DockingGuidesType.HostGuides) != DockingGuidesType.HostGuides || this.guides[0].Visible) &&
                ((type & DockingGuidesType.TargetGuides) != DockingGuidesType.TargetGuides || this.TargetGuide.Visible);
        }

        /// <summary>
        /// The position of the guide under the mouse, or DockPosition.Default.
        /// </summary>
        public DockPosition GetDockingPosition()
        {
            // Forms are checked in Positions order, and the first visible one under the mouse
            // decides the result.
            if (this.guides != null)
            {
                foreach (DockingGuidesForm guide in this.guides)
                {
                    if (IsMouseOver(guide))
                    {
                        return guide.DockPosition;
                    }
                }
            }

            return DockPosition.Default;
        }

        private static bool IsMouseOver(DockingGuidesForm guide)
        {
            // A hidden form never counts as being under the mouse.
            return guide.Visible && guide.IsMouseOver;
        }

        public void Dispose()
        {
            if (this.guides != null)
            {
                foreach (DockingGuidesForm guide in this.guides)
                {
                    guide.Dispose();
                }

                // Setting guides to null lets a later InitializeDockingGuides create fresh forms,
                // and it makes HideDockingGuides and GetDockingPosition do nothing.
                this.guides = null;
            }
        }
    }
}
