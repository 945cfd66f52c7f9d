/*
 * Lays out a DockSite by walking its binary tree of LayoutList nodes. Each inner node splits its
 * bounds between two children, either side by side (Horizontal) or stacked (Vertical), with a
 * splitter gap between them. Layout seeds the root with the site's client rectangle and calls
 * BuildLayout. BuildLayout first lets BuildToParentBounds collapse children that have nothing to
 * show; otherwise it sizes both children from their preferred sizes, records a splitter and
 * recurses until each leaf gets a presenter control through ShowPresenter. The SplitNode property
 * and the layout arguments' affected control decide which child keeps its size, and splitNode is
 * cleared after each pass.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Windows.Forms.Design;

namespace Telerik.WinControls.Docking
{
	public class DockLayout : LayoutEngine, ISupportDockingInternal
	{
		/// <summary>
		/// Layout is skipped when the site's client width or its height is below this many pixels.
		/// </summary>
		private const int MIN_DOCK_SIZE = 50;
		private DockSite dockContainer;
		private IDockManager manager;
		private IDockingSite site;
		private LayoutEventArgs args;
		/// <summary>
		/// Gap in pixels left between two sibling nodes, also used as the thickness of each
		/// recorded splitter.
		/// </summary>
		private int splitterWidth = 4;
		/// <summary>
		/// Node whose preferred size is kept during the next pass while its sibling absorbs the
		/// remaining space; Layout resets it to null after building.
		/// </summary>
		private BinaryNode<LayoutList> splitNode;
		
		/// <summary>
		/// True only while Layout is building, and set only after the minimum size check has
		/// passed.
		/// </summary>
		private bool inLayoutProcess;
		public bool InLayoutProcess
		{
			get { return inLayoutProcess; }
		}

		public DockLayout()
		{
		}

		public int SplitterWidth
		{
			get { return splitterWidth; }
			set { splitterWidth = value; }
		}

		/// <summary>
		/// Returns false without touching anything when the client area is empty or smaller than
		/// MIN_DOCK_SIZE in either direction. When the root is a leaf, nothing is built and true is
		/// returned.
		/// </summary>
		public override bool Layout(Object container, LayoutEventArgs layoutEventArgs)
		{
			dockContainer = container as DockSite;
			Rectangle layoutBounds = dockContainer.ClientRectangle;
			if (layoutBounds.IsEmpty || dockContainer.ClientRectangle.Width < MIN_DOCK_SIZE || dockContainer.Height < MIN_DOCK_SIZE)
				return false;
			inLayoutProcess = true;

			if (dockContainer != null && !dockContainer.RootNode.IsLeaf)
			{
				((DockingManager)dockContainer.DockingManager).ProcessEvents = false;
				dockContainer.SuspendLayout();
				// Kept so ResizeFromAffected can see which control triggered this pass.
				args = layoutEventArgs;
				// Splitters are rebuilt from scratch on each pass, so the list only holds
				// rectangles for the current tree.
				dockContainer.Splitters.Clear();
				dockContainer.RootNode.Value.Bounds = dockContainer.ClientRectangle;

				// BuildLayout works on a node's parent, so it is handed the root's first existing
				// child in order to lay out the root's own children.
				BuildLayout(dockContainer.RootNode.Left != null ? dockContainer.RootNode.Left : dockContainer.RootNode.Right);
				dockContainer.ResumeLayout();
				((DockingManager)dockContainer.DockingManager).ProcessEvents = true;
				// The split preference applies to one pass only; the next layout falls back to
				// affected-control or proportional sizing.
				this.splitNode = null;

				dockContainer.OnPostLayout(new EventArgs());

			}
			
			inLayoutProcess = false;
			return true;
		}
		
		public BinaryNode<LayoutList> SplitNode
		{
			get { return this.splitNode; }
			set { this.splitNode = value; }
		}

		/// <summary>
		/// Lays out the two children of node's parent inside the parent's Bounds, then recurses
		/// into each child or shows its presenter if it is a leaf. The lead child is the left one
		/// when present, and it always takes the left or top position.
		/// </summary>
		private void BuildLayout(BinaryNode<LayoutList> node)
		{
			if (node == null || node.Parent == null)
				return;

			LayoutList parentList = node.Parent.Value;
			BinaryNode<LayoutList> leadNode = node.Parent.Left != null ? node.Parent.Left : node.Parent.Right;
		
			// BuildToParentBounds returns true once it has handled a parent with a missing or
			// empty child, so only a parent whose two children both have content reaches the split
			// code.
			if (!BuildToParentBounds(node, node.Parent.Value))
			{
				BinaryNode<LayoutList> followedNode = node.Parent.Left == leadNode ? node.Parent.Right : node.Parent.Left;
				
				if (parentList.Orientation == Orientation.Horizontal)
				{
					// The node set through SplitNode keeps its width and the sibling gets the
					// rest. With parent width 300, lead 120 and splitter 4, the follower gets 300
					// - 124 = 176. If the kept width fills the parent, both are halved to 150.
					if (leadNode == splitNode)
					{
						followedNode.Value.PreferredDockSize = new Size(parentList.Bounds.Width - (leadNode.Value.PreferredDockSize.Width + splitterWidth), followedNode.Value.PreferredDockSize.Height);
						if (parentList.Bounds.Width - leadNode.Value.PreferredDockSize.Width <= 0)
						{
							leadNode.Value.PreferredDockSize = new Size(parentList.Bounds.Width / 2, leadNode.Value.PreferredDockSize.Height);
							followedNode.Value.PreferredDockSize = new Size(parentList.Bounds.Width / 2, followedNode.Value.PreferredDockSize.Height);
						}
					}
					else if (followedNode == splitNode)
					{
						leadNode.Value.PreferredDockSize = new Size(parentList.Bounds.Width - (followedNode.Value.PreferredDockSize.Width + splitterWidth), leadNode.Value.PreferredDockSize.Height);
						if (parentList.Bounds.Width - followedNode.Value.PreferredDockSize.Width <= 0)
						{
							leadNode.Value.PreferredDockSize = new Size(parentList.Bounds.Width / 2, leadNode.Value.PreferredDockSize.Height);
							followedNode.Value.PreferredDockSize = new Size(parentList.Bounds.Width / 2, followedNode.Value.PreferredDockSize.Height);
						}
					}
					else if (!ResizeFromAffected(leadNode, followedNode, parentList.Orientation))
					{
						int leftSize = leadNode.Value.PreferredDockSize.Width;
						int rightSize = followedNode.Value.PreferredDockSize.Width;
						this.CalcSize(parentList.Bounds.Width - this.splitterWidth, ref leftSize, ref rightSize);
						leadNode.Value.PreferredDockSize = new Size(leftSize, leadNode.Value.PreferredDockSize.Height);
						followedNode.Value.PreferredDockSize = new Size(rightSize, followedNode.Value.PreferredDockSize.Height);
					}
					// Lead starts at the parent's left edge and the follower starts after the lead
					// width plus the splitter. For example, left 0, lead 100 and splitter 4 put
					// the follower at x = 104 and the splitter at x 100..104. Both children take
					// the parent's full height.
					leadNode.Value.Bounds = new Rectangle(parentList.Bounds.Left, parentList.Bounds.Top, leadNode.Value.PreferredDockSize.Width, parentList.Bounds.Height);
					int splitterX = parentList.Bounds.Left + leadNode.Value.PreferredDockSize.Width + splitterWidth;
					followedNode.Value.Bounds = new Rectangle(splitterX, parentList.Bounds.Top, followedNode.Value.PreferredDockSize.Width, parentList.Bounds.Height);
					// The splitter between side-by-side children is a vertical strip, tied to the
					// parent node whose children it separates.
					AddSplitter(node.Parent, Orientation.Vertical, new Rectangle(followedNode.Value.Bounds.Left - this.splitterWidth, leadNode.Value.Bounds.Top, this.splitterWidth, leadNode.Value.Bounds.Height));
				}
				else
				{
					// The stacked case mirrors the horizontal one using heights: the split node
					// keeps its height, and the other child gets the parent height minus that
					// height and the splitter.
					if (leadNode == splitNode)
					{
						followedNode.Value.PreferredDockSize = new Size(followedNode.Value.PreferredDockSize.Width, parentList.Bounds.Height - (leadNode.Value.PreferredDockSize.Height + splitterWidth));
						if (parentList.Bounds.Height - leadNode.Value.PreferredDockSize.Height <= 0)
						{
							leadNode.Value.PreferredDockSize = new Size(leadNode.Value.PreferredDockSize.Width, parentList.Bounds.Height / 2);
							followedNode.Value.PreferredDockSize = new Size(followedNode.Value.PreferredDockSize.Width, parentList.Bounds.Height / 2);
						}
					}
					else if (followedNode == splitNode)
					{
						leadNode.Value.PreferredDockSize = new Size(leadNode.Value.PreferredDockSize.Width, parentList.Bounds.Height - (followedNode.Value.PreferredDockSize.Height + splitterWidth));
						if (parentList.Bounds.Height - followedNode.Value.PreferredDockSize.Height <= 0)
						{
							leadNode.Value.PreferredDockSize = new Size(leadNode.Value.PreferredDockSize.Width, parentList.Bounds.Height / 2);
							followedNode.Value.PreferredDockSize = new Size(followedNode.Value.PreferredDockSize.Width, parentList.Bounds.Height / 2);
						}
					}
					else if (!ResizeFromAffected(leadNode, followedNode, parentList.Orientation))
					{
						int topSize = leadNode.Value.PreferredDockSize.Height;
						int bottomSize = followedNode.Value.PreferredDockSize.Height;
						this.CalcSize(parentList.Bounds.Height - this.splitterWidth, ref topSize, ref bottomSize);
						leadNode.Value.PreferredDockSize = new Size(leadNode.Value.PreferredDockSize.Width, topSize);
						followedNode.Value.PreferredDockSize = new Size(followedNode.Value.PreferredDockSize.Width, bottomSize);
					}
					// Lead fills the top, and the follower starts at the lead height plus the
					// splitter below the parent's top. Both span the parent's full width, and a
					// horizontal splitter strip is recorded in the gap.
					leadNode.Value.Bounds = new Rectangle(parentList.Bounds.Left, parentList.Bounds.Top, parentList.Bounds.Width, leadNode.Value.PreferredDockSize.Height);
					int splitterY = parentList.Bounds.Top + leadNode.Value.PreferredDockSize.Height + splitterWidth;
					followedNode.Value.Bounds = new Rectangle(parentList.Bounds.Left, splitterY, parentList.Bounds.Width, followedNode.Value.PreferredDockSize.Height);
					AddSplitter(node.Parent, Orientation.Horizontal, new Rectangle(leadNode.Value.Bounds.Left, followedNode.Value.Bounds.Top - this.splitterWidth, leadNode.Value.Bounds.Width, this.splitterWidth));
				}

				// Leaves get a presenter control; inner nodes recurse through their first existing
				// child.
				if (leadNode.IsLeaf)
					ShowPresenter(leadNode);
				else
					BuildLayout(leadNode.Left != null ? leadNode.Left : leadNode.Right);

				if (followedNode.IsLeaf)
					ShowPresenter(followedNode);
				else
					BuildLayout(followedNode.Left != null ? followedNode.Left : followedNode.Right);
			}
		}

		/// <summary>
		/// Minimum size the non-resized sibling may shrink to in ResizeFromAffected; it is a fixed
		/// 25 whatever the node or orientation.
		/// </summary>
		private int GetMinSum(BinaryNode<LayoutList> node, Orientation orientation)
		{
			return 25;
		}

		/// <summary>
		/// Returns true when the current layout's affected control belongs to one child's list,
		/// that child has a presenter and the control's size is non-empty. That child then keeps
		/// its preferred size and the sibling gets the rest of the parent's preferred size.
		/// Otherwise it returns false, so the caller rescales proportionally.
		/// </summary>
		private bool ResizeFromAffected(BinaryNode<LayoutList> leadNode, BinaryNode<LayoutList> followNode, Orientation orientation)
		{
			
			BinaryNode<LayoutList> resizedNode = null;
			BinaryNode<LayoutList> secondNode = null;
		
			//leaf node is resized if affected control is from its LayoutList
			if (leadNode.Value.Contains(this.args.AffectedControl as IDockable))
			{
				resizedNode = leadNode;
				secondNode = followNode;
			}
			else if (followNode.Value.Contains(this.args.AffectedControl as IDockable))
			{
				resizedNode = followNode;
				secondNode = leadNode;
			}

			if (resizedNode != null && resizedNode.Value.LayoutPresenter != null)
			{
				Size resizeSize = this.args.AffectedControl.Size;
				if (!resizeSize.IsEmpty)
				{
					if (orientation == Orientation.Horizontal)
					{
						// The room check uses the parent's PreferredDockSize. With parent 300,
						// resized 280 and splitter 4, 280 + 25 + 4 = 309 exceeds 300, so the
						// sibling drops to 25 and the resized child is cut to 300 - 29 = 271.
						if (resizedNode.Value.PreferredDockSize.Width + this.GetMinSum(secondNode, orientation) + this.splitterWidth <= resizedNode.Parent.Value.PreferredDockSize.Width)
							secondNode.Value.PreferredDockSize = new Size(resizedNode.Parent.Value.PreferredDockSize.Width - (resizedNode.Value.PreferredDockSize.Width + this.splitterWidth), secondNode.Value.PreferredDockSize.Height);
						else
						{
							secondNode.Value.PreferredDockSize = new Size(this.GetMinSum(secondNode, orientation), secondNode.Value.PreferredDockSize.Height);
							resizedNode.Value.PreferredDockSize = new Size(resizedNode.Parent.Value.PreferredDockSize.Width - (secondNode.Value.PreferredDockSize.Width + this.splitterWidth), resizedNode.Value.PreferredDockSize.Height);
						}
					}
					else
					{
						if (resizedNode.Value.PreferredDockSize.Height + this.GetMinSum(secondNode, orientation) + this.splitterWidth <= resizedNode.Parent.Value.PreferredDockSize.Height)
							secondNode.Value.PreferredDockSize = new Size(secondNode.Value.PreferredDockSize.Width, resizedNode.Parent.Value.PreferredDockSize.Height - (resizedNode.Value.PreferredDockSize.Height + this.splitterWidth));
						else
						{
							secondNode.Value.PreferredDockSize = new Size(secondNode.Value.PreferredDockSize.Width, this.GetMinSum(secondNode, orientation));
							resizedNode.Value.PreferredDockSize = new Size(resizedNode.Value.PreferredDockSize.Width, resizedNode.Parent.Value.PreferredDockSize.Height - (secondNode.Value.PreferredDockSize.Height + this.splitterWidth));
						}
					}

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true after laying out node's parent itself when that parent has a missing child
		/// or a child whose BuildList is false. It returns false only when both children exist and
		/// both have BuildList set, leaving the split to BuildLayout. A null node counts as
		/// handled.
		/// </summary>
		private bool BuildToParentBounds(BinaryNode<LayoutList> node, LayoutList parentList)
		{
			if (node == null)
				return true;

			// With only one child, that child takes the whole parent area, and a leaf is shown or
			// hidden according to its BuildList flag.
			if (node.Parent.Left == null || node.Parent.Right == null)
			{
				BinaryNode<LayoutList> leafNode = node.Parent.Left != null ? node.Parent.Left : node.Parent.Right;
				leafNode.Value.Bounds = parentList.Bounds;

				if (leafNode.IsLeaf)
				{
					if (leafNode.Value.BuildList)
						this.ShowPresenter(leafNode);
					else
						this.HidePresenter(leafNode);
				}
				else
				{
					BuildLayout(leafNode.Left != null ? leafNode.Left : leafNode.Right);
				}
				return true;
			}

			//both leaf nodes lost all controls
			if (!node.Parent.Left.Value.BuildList && !node.Parent.Right.Value.BuildList)
			{
				if (node.Parent.Left.Value.LayoutPresenter != null)
				{
					this.HidePresenter(node.Parent.Left);
				}

				if (node.Parent.Right.Value.LayoutPresenter != null)
				{
					this.HidePresenter(node.Parent.Right);
				}

				// Both children are empty, so the parent is marked empty too and the grandparent
				// is re-evaluated through the parent's sibling. If that sibling still has content,
				// it then takes the grandparent's whole bounds.
				if (node.Parent.Parent != null)
				{
					node.Parent.Value.BuildList = false;

					if (node.Parent.Parent.Left == node.Parent)
						BuildToParentBounds(node.Parent.Parent.Right, node.Parent.Parent.Value);
					else
						BuildToParentBounds(node.Parent.Parent.Left, node.Parent.Parent.Value);
				}

				return true;
			}

			//left leaf node lost all controls
			if (!node.Parent.Left.Value.BuildList)
			{
				if (node.Parent.Left.Value.LayoutPresenter != null)
				{
					this.HidePresenter(node.Parent.Left);
				}
				BinaryNode<LayoutList> rightLeafNode = node.Parent.Right;
				rightLeafNode.Value.Bounds = node.Parent.Value.Bounds;
				node.Parent.Value.BuildList = true;

				if (rightLeafNode.IsLeaf)
					this.ShowPresenter(rightLeafNode);
				else
					BuildLayout(rightLeafNode.Left != null ? rightLeafNode.Left : rightLeafNode.Right);

				return true;
			}

			//right leaf node lost all controls
			if (!node.Parent.Right.Value.BuildList)
			{
				if (node.Parent.Right.Value.LayoutPresenter != null)
				{
					this.HidePresenter(node.Parent.Right);
				}
				BinaryNode<LayoutList> leftLeafNode = node.Parent.Left;
				leftLeafNode.Value.Bounds = node.Parent.Value.Bounds;
				node.Parent.Value.BuildList = true;

				if (leftLeafNode.IsLeaf)
					this.ShowPresenter(leftLeafNode);
				else
					BuildLayout(leftLeafNode.Left != null ? leftLeafNode.Left : leftLeafNode.Right);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Creates the leaf's presenter on first use: a document presenter for TabbedDocument lists
		/// and a dock presenter otherwise. On every call it then moves the presenter to the leaf's
		/// Bounds, refreshes it from the list and shows it. SetDockManager must have been given a
		/// DockingManager beforehand, because its ThemeName is read when a presenter is created.
		/// </summary>
		private void ShowPresenter(BinaryNode<LayoutList> node)
		{
			node.Value.Visible = true;
			node.Value.BuildList = true;
			if (node.Value.LayoutPresenter == null)
			{
				RadControl presenter;
				if (node.Value.DockState == DockState.TabbedDocument)
				{
					presenter = new DocumentPresenterControl();
				}
				else
				{
					presenter = new DockPresenterControl();
				}

				presenter.ThemeName = (manager as DockingManager).ThemeName;
				ISupportDockingInternal isdi = presenter as ISupportDockingInternal;
				if (isdi != null)
				{
					isdi.SetDockingSite(this.site);
					isdi.SetDockManager(this.manager);
				}

				// The presenter is added to the site between BeginInit and EndInit, and only then
				// initialized with the leaf's list.
				presenter.BeginInit();
				dockContainer.Controls.Add(presenter);
				presenter.EndInit();

				if (node.Value.DockState == DockState.TabbedDocument)
				{
					((DocumentPresenterControl)presenter).DocumentPresenterElement.Initialize(node.Value);
				}
				else
				{
					((DockPresenterControl)presenter).DockPresenterElement.Initialize(node.Value);
				}

				node.Value.LayoutPresenter = (ILayoutPresenter)presenter;
			}
			(node.Value.LayoutPresenter as Control).Bounds = node.Value.Bounds;
			if (node.Value.LayoutPresenter is DockPresenterControl)
			{
				((DockPresenterControl)node.Value.LayoutPresenter).DockPresenterElement.Perform(node.Value);
			}
			else if (node.Value.LayoutPresenter is DocumentPresenterControl)
			{
				((DocumentPresenterControl)node.Value.LayoutPresenter).DocumentPresenterElement.Perform(node.Value, false);
			}

			// Non-document presenters are always shown pinned when laid out in the site.
			if (node.Value.DockState != DockState.TabbedDocument)
			{
				((DockPresenterControl)node.Value.LayoutPresenter).DockPresenterElement.CaptionElement.SetPinnedStateSafe(true);
			}

			((Control)node.Value.LayoutPresenter).Visible = true;
			// The active element is brought to the front and placed over the presenter's client
			// area. Its bounds stay unchanged when that area lacks a positive width and height.
			Control activeUI = node.Value.ActiveElement as Control;
			if (activeUI != null)
			{
				// DockPosition is updated from where the leaf sits under its parent.
				node.Value.DockPosition = FixPosition(node);
				activeUI.BringToFront();
				Rectangle bounds;
				if (node.Value.DockState == DockState.TabbedDocument)
				{
					bounds = ((DocumentPresenterControl)node.Value.LayoutPresenter).DocumentPresenterElement.PresenterClientBounds;
				}
				else
				{
					bounds = ((DockPresenterControl)node.Value.LayoutPresenter).DockPresenterElement.PresenterClientBounds;
				}

				if (bounds.Width > 0 && bounds.Height > 0)
				{
					activeUI.Bounds = bounds;
				}
				activeUI.Visible = true;
			}
		}

		/// <summary>
		/// Hides only the presenter control; it stays in the site and in the list, so ShowPresenter
		/// reuses it later.
		/// </summary>
		private void HidePresenter(BinaryNode<LayoutList> node)
		{
			if ((node != null) && (node.Value.LayoutPresenter != null))
			{
				Control ctrl = (node.Value.LayoutPresenter as Control);
				if (ctrl != null)
				{
					ctrl.Visible = false;
				}
			}
		}

		/// <summary>
		/// Maps the node's side under its parent to a position. In a Horizontal parent the left
		/// child is Left and the right child Right; in a Vertical parent they are Top and Bottom. A
		/// node without a parent gets Default.
		/// </summary>
		private DockPosition FixPosition(BinaryNode<LayoutList> node)
		{
			DockPosition position = DockPosition.Default;
			if (node.Parent != null)
			{
				if (node.Parent.Value.Orientation == Orientation.Horizontal)
				{
					if (node.Parent.Left == node)
						position = DockPosition.Left;
					else
						position = DockPosition.Right;
				}
				else
				{
					if (node.Parent.Left == node)
						position = DockPosition.Top;
					else
						position = DockPosition.Bottom;
				}
			}
			return position;
		}

		/// <summary>
		/// Records a splitter rectangle, its orientation and the parent node whose children it
		/// separates.
		/// </summary>
		private void AddSplitter(BinaryNode<LayoutList> node, Orientation orientation, Rectangle bounds)
		{
			DockSite.Splitter s = new DockSite.Splitter();
			s.SplitNode = node;
			s.Orientation = orientation;
			s.Rectangle = bounds;
			this.dockContainer.Splitters.Add(s);
		}

		/// <summary>
		/// Rescales left and right so they sum to length while keeping their ratio, and leaves them
		/// as they are if they already sum to length. Example: length 296, left 100 and right 300
		/// give 25 percent, so left = 74 and right = 222; any truncation remainder goes to right.
		/// </summary>
		private void CalcSize(int length, ref int left, ref int right)
		{
			int sum = left + right;
			if (length == sum)
				return;
			double leftPercent = (double)left / (double)sum * 100;
			left = (int)(length * leftPercent / 100);
			right = (length - left);
		}

		public override string ToString()
		{
			return base.ToString();
		}

		#region ISupportDockingInternal Members
		/// <summary>
		/// Manager and site are passed on to each presenter created in ShowPresenter; the manager
		/// also supplies the theme.
		/// </summary>
		public void SetDockManager(IDockManager manager)
		{
			this.manager = manager;
		}

		public void SetDockingSite(IDockingSite site)
		{
			this.site = site;
		}

		/// <summary>
		/// The remaining ISupportDockingInternal members have no effect here, and RaiseClosing
		/// always returns false.
		/// </summary>
		public void SetState(DockState state)
		{
		}

		public void RaiseActivated(object sender, EventArgs e)
		{
		}

		public void RaiseDeactivated(object sender, EventArgs e)
		{
		}

		public bool RaiseClosing(object sender, CancelEventArgs e)
		{
			return false;
		}

		public void RaiseClosed(object sender, EventArgs e)
		{

		}
		#endregion
	}
}
