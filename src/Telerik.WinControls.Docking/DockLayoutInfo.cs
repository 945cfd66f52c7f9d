/*
 * Describes one candidate docking spot for a drag in progress. From a screen point it finds a dock
 * target, the position the drop would take and the screen rectangle that position would cover.
 * Initialize runs only when a dock manager is given. It asks the drag manager for the default
 * target under the point, and when docking guides are enabled and report a target, the guides'
 * target and position replace that result. The IDockTarget and IDropTarget members forward to the
 * resolved target, while the ILayoutPresenter members return fixed empty values.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Telerik.WinControls.Docking.Assistance;

namespace Telerik.WinControls.Docking
{
	public class DockLayoutInfo : IDockTarget, IDropTarget, ILayoutPresenter, IComparable
	{
		/// <summary>
		/// Built from the current mouse position without a manager, so it has no target and Default
		/// as its suggested position.
		/// </summary>
		public static readonly DockLayoutInfo Empty = new DockLayoutInfo();
		private Point mousePosition;
		
		private Rectangle sugestedDockPositionScreenBounds;
		private DockPosition sugestedDockPosition;
		private Rectangle dockTargetScreenBounds;

		private Control dockTargetControl;
		private IDockTarget dockTarget;

		private IDockManager dockManager;

		private bool isOverServiceArea;

		public DockLayoutInfo()
			: this(Control.MousePosition, null)
		{
		}

		public DockLayoutInfo(IDockManager dockingManager)
			: this(Control.MousePosition, dockingManager)
		{
		}

		public DockLayoutInfo(Point mousePosition)
			: this(mousePosition, null)
		{
		}

		/// <summary>
		/// Without a manager, Initialize is not run: the target stays null, both rectangles stay
		/// empty and the position stays Default.
		/// </summary>
		public DockLayoutInfo(Point mousePosition, IDockManager dockingManager)
		{
			this.dockManager = dockingManager;
			this.mousePosition = mousePosition;
			this.sugestedDockPosition = DockPosition.Default;

			if (this.dockManager != null)
			{
				this.Initialize();
			}
		}

		/// <summary>
		/// Uses the control's DisplayRectangle, converted to screen coordinates, as the area to
		/// split.
		/// </summary>
		internal static Rectangle GetDockingScreenBounds(Control control, DockPosition dockingPosition)
		{
			Rectangle dockArea = control.RectangleToScreen(control.DisplayRectangle);
			return GetDockingScreenBounds(dockArea, dockingPosition);
		}

		/// <summary>
		/// Returns the matching half of dockArea for Left, Top, Right or Bottom, and the whole area
		/// for any other position. Right and Bottom are anchored to the far edge. With X 0 and
		/// width 301, the right half is 150 wide at X 151, leaving the middle pixel outside both
		/// halves.
		/// </summary>
		internal static Rectangle GetDockingScreenBounds(Rectangle dockArea, DockPosition dockingPosition)
		{
			Rectangle bounds = dockArea;
			Size size = dockArea.Size;
			Point location = dockArea.Location;

			int halfwidth = dockArea.Size.Width / 2;
			int halfheight = dockArea.Size.Height / 2;
			switch (dockingPosition)
			{
				case DockPosition.Left:
					size.Width = halfwidth;
					break;
				case DockPosition.Top:
					size.Height = halfheight;
					break;
				case DockPosition.Right:
					size.Width = halfwidth;
					location.X = dockArea.Location.X + (dockArea.Size.Width - halfwidth);
					break;
				case DockPosition.Bottom:
					size.Height = halfheight;
					location.Y = dockArea.Location.Y + (dockArea.Size.Height - halfheight);
					break;
				case DockPosition.Fill:
					break;
				case DockPosition.Default:
					break;
				default:
					break;
			}

			if (bounds.Size != size)
			{
				bounds.Size = size;
			}

			if (bounds.Location != location)
			{
				bounds.Location = location;
			}

			return bounds;
		}

		/// <summary>
		/// Unlike GetDockingScreenBounds, this uses the client rectangle rather than the display
		/// rectangle.
		/// </summary>
		internal static Rectangle GetDockingTargetScreenBounds(Control control)
		{
			return control.RectangleToScreen(control.ClientRectangle);
		}

		/// <summary>
		/// Picks a position from where the point falls among strips one
		/// DockingManager.dockPositionMargin deep along each edge. Returns Default when the area is
		/// empty or does not contain the point. It also returns Default when the area is fewer than
		/// four margins wide and fewer than four margins tall.
		/// </summary>
		internal static DockPosition GetDockingPosition(Rectangle dockArea, Point mousePosition)
		{
			int widthFactor = dockArea.Width / (2 * DockingManager.dockPositionMargin.Width);
			// Integer division counts how many double margins fit; results of 0 or 1 are forced to
			// 0, so the zone check below needs at least two.
			widthFactor = widthFactor <= 1 ? 0 : widthFactor;

			int heightFactor = dockArea.Height / (2 * DockingManager.dockPositionMargin.Height);
			heightFactor = heightFactor <= 1 ? 0 : heightFactor;

			if (!dockArea.IsEmpty && dockArea.Contains(mousePosition))
			{
				if (widthFactor > 1 || heightFactor > 1)
				{
					Rectangle leftMarginBounds = new Rectangle(dockArea.X, dockArea.Y, DockingManager.dockPositionMargin.Width, dockArea.Height);
					Rectangle rightMarginBounds = new Rectangle(dockArea.Right - DockingManager.dockPositionMargin.Width, dockArea.Y, DockingManager.dockPositionMargin.Width, dockArea.Height);
					Rectangle topMarginBounds = new Rectangle(dockArea.X, dockArea.Y, dockArea.Width, DockingManager.dockPositionMargin.Height);
					Rectangle bottomMarginBounds = new Rectangle(dockArea.X, dockArea.Bottom - DockingManager.dockPositionMargin.Height, dockArea.Width, DockingManager.dockPositionMargin.Height);
					Rectangle innerBounds = new Rectangle(dockArea.X + DockingManager.dockPositionMargin.Width, dockArea.Y + DockingManager.dockPositionMargin.Height, dockArea.Width - 2 * DockingManager.dockPositionMargin.Width, dockArea.Height - 2 * DockingManager.dockPositionMargin.Height);


					Rectangle topLeftCorner = Rectangle.Intersect(leftMarginBounds, topMarginBounds);
					Rectangle topRightCorner = Rectangle.Intersect(rightMarginBounds, topMarginBounds);
					Rectangle bottomLeftCorner = Rectangle.Intersect(leftMarginBounds, bottomMarginBounds);
					Rectangle bottomRightCorner = Rectangle.Intersect(rightMarginBounds, bottomMarginBounds);

					// This integer ratio is 1 or more when the area is at least as tall as wide,
					// and then the top and bottom strips win outright. In a wider area such as 400
					// by 200 (ratio 0), their corners go to Left or Right instead.
					int heightWidthRatio = dockArea.Height / dockArea.Width;
					// Checks run in order: inner area, top strip, bottom strip, left strip, right
					// strip. A point in a corner is therefore decided by the top or bottom branch.
					if (innerBounds.Contains(mousePosition))
					{
						return DockPosition.Fill;
					}
					else if (topMarginBounds.Contains(mousePosition))
					{
						if (heightWidthRatio >= 1)
							return DockPosition.Top;
						if (topLeftCorner.Contains(mousePosition))
						{
							return DockPosition.Left;
						}
						else if (topRightCorner.Contains(mousePosition))
						{
							return DockPosition.Right;
						}
						else
							return DockPosition.Top;
					}
					else if (bottomMarginBounds.Contains(mousePosition))
					{
						if (heightWidthRatio >= 1)
							return DockPosition.Bottom;
						if (bottomLeftCorner.Contains(mousePosition))
						{
							return DockPosition.Left;
						}
						else if (bottomRightCorner.Contains(mousePosition))
						{
							return DockPosition.Right;
						}
						else
							return DockPosition.Bottom;
					}
					else if (leftMarginBounds.Contains(mousePosition))
					{
						return DockPosition.Left;
					}
					else if (rightMarginBounds.Contains(mousePosition))
					{
						return DockPosition.Right;
					}
					return DockPosition.Default;
				}
			}
			return DockPosition.Default;
		}

		/// <summary>
		/// Requires the manager's DragManager to be a DragDockManager. Position and bounds are
		/// computed only when the target is a Control; otherwise they keep their previous values.
		/// </summary>
		protected void Initialize()
		{
			this.dockTarget = (this.dockManager.DragManager as DragDockManager).GetDefaultDockTarget(this.mousePosition);
			this.dockTargetControl = this.dockTarget as Control;
			DockingGuidesInfo guidesInfo = null;
			if (this.dockTargetControl != null)
			{
				this.dockTargetScreenBounds = GetDockingTargetScreenBounds(this.dockTargetControl);
				this.sugestedDockPosition = GetDockingPosition(this.dockTargetScreenBounds, this.mousePosition);
				this.sugestedDockPositionScreenBounds = GetDockingScreenBounds(this.dockTargetControl, this.sugestedDockPosition);
			}
			// Guide results override the hit test. The guides' target is used even when it is not
			// a Control, and in that case the bounds come from the manager's primary site instead.
			if (dockManager.EnableDockingGuides)
			{
				guidesInfo = (this.dockManager.DragManager as DragDockManager).DockingGuidesManager.DockingGuidesInfo;
				if (guidesInfo != null)
				{
					this.dockTarget = guidesInfo.DockTarget;
					this.dockTargetControl = this.dockTarget as Control;
					if (this.dockTargetControl != null)
					{
						this.dockTargetScreenBounds = GetDockingTargetScreenBounds(this.dockTargetControl);
						this.sugestedDockPosition = guidesInfo.DockPosition;
						this.sugestedDockPositionScreenBounds = GetDockingScreenBounds(this.dockTargetControl, this.sugestedDockPosition);
					}
					else
					{
						this.dockTargetScreenBounds = GetDockingTargetScreenBounds(this.dockManager.PrimarySite as Control);
						this.sugestedDockPosition = guidesInfo.DockPosition;
						this.sugestedDockPositionScreenBounds = GetDockingScreenBounds(this.dockManager.PrimarySite as Control, this.sugestedDockPosition);
					}
				}

			}
		}

		public Control DockTargetControl
		{
			get { return this.dockTargetControl; }
		}

		public IDockTarget DockTarget
		{
			get { return this.dockTarget; }
		}

		public Rectangle DockTargetScreenBounds
		{
			get { return this.dockTargetScreenBounds; }
		}

		public DockPosition SugestedDockPosition
		{
			get { return this.sugestedDockPosition; }
			set {this.sugestedDockPosition = value;}
		}

		public Rectangle SugestedDockPositionScreenBounds
		{
			get { return this.sugestedDockPositionScreenBounds; }
			set { this.sugestedDockPositionScreenBounds = value; }
		}

		public bool IsOverServiceArea
		{
			get { return this.isOverServiceArea; }
		}

		#region IDockTarget Members

		public virtual IDockManager DockManager
		{
			get 
			{
				if (this.dockTarget != null)
				{
					return this.dockTarget.DockManager;
				}
				return null; 
			}
		}

		public virtual DockPosition DockPosition
		{
			get 
			{
				if (this.dockTarget != null)
				{
					return this.dockTarget.DockPosition;
				}
				return Telerik.WinControls.Docking.DockPosition.Default;
			}
		}

		/// <summary>
		/// The argument is not used; the target is asked with this object's SugestedDockPosition.
		/// Without a target the result is Default.
		/// </summary>
		public virtual DockPosition GetSuggestedDockPosition(DockPosition dockPosition)
		{
			if (this.dockTarget != null)
			{
				return this.dockTarget.GetSuggestedDockPosition(this.SugestedDockPosition);
			}
			return Telerik.WinControls.Docking.DockPosition.Default;
		}

		#endregion

		#region IDropTarget Members

		public IDockingSite DockingSite
		{
			get { return this.dockTarget != null ? this.dockTarget.DockingSite : null; }
		}

		/// <summary>
		/// A drop needs a target, a suggested position other than Default, and the target's own
		/// consent for the dragged object.
		/// </summary>
		public virtual bool IsDropAllowed(object draggedInstance)
		{
			return this.dockTarget != null && this.SugestedDockPosition != DockPosition.Default && this.dockTarget.IsDropAllowed(draggedInstance);
		}

		public Rectangle DropTargetFrame
		{
			get
			{
				if (this.dockTarget != null)
				{
					return this.dockTarget.DropTargetFrame;
				}
				else
				{
					return Rectangle.Empty;
				}
			}
		}

		#endregion

        #region IComparable Members

        /// <summary>
        /// Returns 0 only when both infos have the same DockTargetControl and the same non-null
        /// DockTarget. Every other DockLayoutInfo, and null, gives 1, so the result is never
        /// negative. Any other type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is DockLayoutInfo)
            {
                DockLayoutInfo sourceInfo = (DockLayoutInfo)obj;


                if (this.DockTargetControl == sourceInfo.DockTargetControl)
                {
                    if (this.DockTarget != null && sourceInfo.DockTarget != null)
                    {
                        if (this.DockTarget == sourceInfo.DockTarget)
                        {
                            return 0;
                        }
                    }
                    return 1;
                }

                return 1;
            }
            else if (obj == null)
            {
                return 1;
            }
            else
            {
                throw new ArgumentException("object is not a DockLayoutInfo");
            }
        }

        #endregion

        #region ILayoutPresenter Members

        /// <summary>
        /// These ILayoutPresenter members return empty or null results, report inactive, and do
        /// nothing when called.
        /// </summary>
        public Rectangle PresenterClientBounds
        {
            get { return Rectangle.Empty; }
        }

        public Rectangle PresenterClientRectangle
        {
            get { return Rectangle.Empty; }

        }

        public LayoutList LayoutList
        {
            get { return null; }
        }

        public Control Owner
        {
            get { return null; }
        }

        public object LayoutPresenterSite
        {
            get { return null; }
        }

        public bool Initialize(LayoutList list)
        {
            return false;
        }

        public bool Clear()
        {
            return false;
        }

        public void Activate()
        {
            
        }

        public void Deactivate()
        {
            
        }

        public bool IsActive
        {
            get { return false; }
        }

        #endregion
    }
}
