// Stand-in for the Telerik element framework's layout panels (LayoutPanel, StripLayoutPanel, ForceSizeLayoutPanel),
// PreferredSizeData and TelerikLayoutEngine: only the members the docking files call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.Layouts
{
    public class LayoutPanel : RadElement
    {
    }

    // Stacks its visible children along Orientation in order; children that fit to the available size share what is left.
    public class StripLayoutPanel : LayoutPanel
    {
        private Orientation orientation = Orientation.Horizontal;
        private bool equalChildrenWidth;
        private bool forceElementsWidth;

        public Orientation Orientation
        {
            get { return this.orientation; }
            set { this.SetLayoutField(ref this.orientation, value); }
        }

        public bool EqualChildrenWidth
        {
            get { return this.equalChildrenWidth; }
            set { this.SetLayoutField(ref this.equalChildrenWidth, value); }
        }

        public bool ForceElementsWidth
        {
            get { return this.forceElementsWidth; }
            set { this.SetLayoutField(ref this.forceElementsWidth, value); }
        }

        internal override bool AlignsChildren
        {
            get { return false; }
        }

        internal override bool WantsAllRoom
        {
            get
            {
                foreach (RadElement child in this.GetChildren(ChildrenListOptions.Normal))
                {
                    if (child.WantsAllRoom)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override void PerformLayoutCore(RadElement affectedElement)
        {
            bool vertical = this.orientation == Orientation.Vertical;
            List<RadElement> children = new List<RadElement>(this.GetChildren(ChildrenListOptions.Normal));
            List<Size> sizes = new List<Size>();
            int used = 0;
            int fills = 0;
            foreach (RadElement child in children)
            {
                Size size = child.GetPreferredSize(this.Size - child.Margin.Size);
                sizes.Add(size);
                used += vertical ? size.Height + child.Margin.Vertical : size.Width + child.Margin.Horizontal;
                fills += child.FillsParent ? 1 : 0;
            }
            int extra = Math.Max(0, (vertical ? this.Size.Height : this.Size.Width) - used);
            int position = 0;
            for (int i = 0; i < children.Count; i++)
            {
                RadElement child = children[i];
                Padding margin = child.Margin;
                bool stretch = this.equalChildrenWidth || this.forceElementsWidth || child.FillsParent;
                int share = 0;
                if (child.FillsParent)
                {
                    share = extra / fills;
                    extra -= share;
                    fills--;
                }
                if (vertical)
                {
                    int width = stretch ? this.Size.Width - margin.Horizontal : sizes[i].Width;
                    child.SetBounds(new Rectangle(margin.Left, position + margin.Top, width, sizes[i].Height + share));
                    position += sizes[i].Height + share + margin.Vertical;
                }
                else
                {
                    int height = stretch ? this.Size.Height - margin.Vertical : sizes[i].Height;
                    child.SetBounds(new Rectangle(position + margin.Left, margin.Top, sizes[i].Width + share, height));
                    position += sizes[i].Width + share + margin.Horizontal;
                }
            }
        }

        public override Size GetPreferredSizeCore(Size proposedSize)
        {
            bool vertical = this.orientation == Orientation.Vertical;
            int along = 0;
            int across = 0;
            foreach (RadElement child in this.GetChildren(ChildrenListOptions.Normal))
            {
                Size size = child.GetPreferredSize(proposedSize - child.Margin.Size) + child.Margin.Size;
                along += vertical ? size.Height : size.Width;
                across = Math.Max(across, vertical ? size.Width : size.Height);
            }
            Size result = vertical ? new Size(across, along) : new Size(along, across);
            if (this.WantsAllRoom)
            {
                result = new Size(Math.Max(result.Width, proposedSize.Width), Math.Max(result.Height, proposedSize.Height));
            }
            return result;
        }
    }

    // Gives its children its own width (when ForceChildWidthToParent) and, to those that fit to it, its whole size.
    public class ForceSizeLayoutPanel : LayoutPanel
    {
        private bool forceChildWidthToParent;

        public bool ForceChildWidthToParent
        {
            get { return this.forceChildWidthToParent; }
            set { this.SetLayoutField(ref this.forceChildWidthToParent, value); }
        }

        internal override bool AlignsChildren
        {
            get { return false; }
        }

        public override void PerformLayoutCore(RadElement affectedElement)
        {
            foreach (RadElement child in this.GetChildren(ChildrenListOptions.Normal))
            {
                Padding margin = child.Margin;
                Size available = this.Size - margin.Size;
                Size size = child.FillsParent ? available : child.GetPreferredSize(available);
                if (this.forceChildWidthToParent)
                {
                    size.Width = available.Width;
                }
                child.SetBounds(new Rectangle(new Point(margin.Left, margin.Top), size));
            }
        }
    }

    public class PreferredSizeData
    {
        private RadElement element;
        private Size preferredSize;

        public PreferredSizeData(RadElement element, Rectangle bounds)
        {
            this.element = element;
            this.preferredSize = element.GetPreferredSize(bounds.Size);
        }

        public RadElement Element
        {
            get { return this.element; }
        }

        public Size PreferredSize
        {
            get { return this.preferredSize; }
        }
    }

    public static class TelerikLayoutEngine
    {
        // The size grown to minSize and, where maxSize is not zero, cut to maxSize.
        public static Size CheckSize(Size size, Size maxSize, Size minSize)
        {
            int width = Math.Max(size.Width, minSize.Width);
            int height = Math.Max(size.Height, minSize.Height);
            if (maxSize.Width > 0)
            {
                width = Math.Min(width, maxSize.Width);
            }
            if (maxSize.Height > 0)
            {
                height = Math.Min(height, maxSize.Height);
            }
            return new Size(width, height);
        }
    }
}
