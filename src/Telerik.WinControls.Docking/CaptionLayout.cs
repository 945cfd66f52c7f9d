/*
 * Lays out caption children in one row according to their horizontal alignment. Left-aligned
 * children are stacked from the start and stretched to fill the width that right-aligned children
 * leave. Centre-aligned children are placed at offset zero. All other children get a running
 * offset that starts at zero and goes down by each one's width plus margin. PerformLayoutCore
 * first calls FillPrefSizeList, which builds the preferred-size list and refreshes the two fields
 * that SetElementBoundsAuto reads later, so that order must be kept. GetPreferredSizeCore reports
 * the children's summed width and tallest height when auto-sizing.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.Layouts;
using System.Drawing;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    public class CaptionLayout : LayoutPanel
    {
        #region Structs
        /// <summary>
        /// Alignment reduced to its horizontal part. Vertical alignment has no effect on placement
        /// in this layout.
        /// </summary>
        private enum ElementPosition
        {
            First,
            Middle,
            Last
        }
        #endregion

        #region Fields
        /// <summary>
        /// Maximum height of the elements, including their margins.
        /// </summary>
        int maxIntegralHeight = 0;

        /// <summary>
        /// Sum of the width of the elements which are aligned to the right.
        /// </summary>
        int sumLastWidth = 0;

        #endregion

        #region Methods

        /// <summary>
        /// Collapsed children keep their entry in the list but are neither placed nor counted in
        /// either offset. Hidden children are still placed. When ShouldIgnoreChildSizes returns
        /// false, the bounds take the children's summed preferred width and tallest preferred
        /// height instead of this element's clamped size.
        /// </summary>
        public override void PerformLayoutCore(RadElement affectedElement)
        {
            int firstOffset = 0;
            int lastOffset = 0;
            Rectangle bounds = this.Bounds;
            // The own size is clamped between MinSize and MaxSize before it is handed to each
            // PreferredSizeData.
            bounds.Size = TelerikLayoutEngine.CheckSize(this.Size,
                                this.MaxSize, this.MinSize);

            List<PreferredSizeData> prefSizelist = new List<PreferredSizeData>();
            this.FillPrefSizeList(prefSizelist, bounds);
            if (!this.ShouldIgnoreChildSizes())
            {
                bounds.Size = this.GetChildrenListSize(prefSizelist);
            }

            ElementPosition position;
            foreach (PreferredSizeData data in prefSizelist)
            {
                if (data.Element.Visibility != ElementVisibility.Collapsed)
                {
                    position = this.GetInvariantPosition(data.Element.Alignment);

                    switch (position)
                    {
                        case ElementPosition.First:
                            this.SetElementBoundsAuto(bounds, data, firstOffset);
                            // Advances by the width SetElementBoundsAuto actually assigned, read
                            // back from BoundingRectangle, plus the margin. A stretched left child
                            // therefore pushes the next one along by its stretched width.
                            firstOffset += this.GetInvariantLength(
                                data.Element.BoundingRectangle.Size,
                                    data.Element.Margin);
                            break;
                        case ElementPosition.Middle:                            
                            this.SetElementBoundsAuto(bounds, data, 0);
                            break;
                        case ElementPosition.Last:
                            this.SetElementBoundsAuto(bounds, data, lastOffset);
                            lastOffset -= this.GetInvariantLength(
                                data.Element.BoundingRectangle.Size,
                                    data.Element.Margin);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the children's full bounding widths and takes the tallest height. Example: children
        /// 100 and 20 wide, 24 and 16 tall give 120 by 24. When AutoSize is off or the mode is
        /// FitToAvailableSize, the base calculation is used instead.
        /// </summary>
        public override Size GetPreferredSizeCore(Size proposedSize)
        {
            if (this.AutoSize && this.AutoSizeMode != RadAutoSizeMode.FitToAvailableSize)
            {
                int maxHeight = 0;
                int sumWidth = 0;

                Rectangle bound;
                foreach (RadElement element in this.GetChildren(ChildrenListOptions.Normal))
                {
                    bound = element.FullBoundingRectangle;
                    sumWidth += bound.Width;
                    maxHeight = Math.Max(maxHeight, bound.Height);
                }

                return new Size(sumWidth, maxHeight);
            }

            return base.GetPreferredSizeCore(proposedSize);
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Resets both shared fields before adding up, so every layout pass starts fresh. Example:
        /// two right-aligned buttons with preferred width 16 and horizontal margin 2 give
        /// sumLastWidth 36. maxIntegralHeight is the largest preferred height plus vertical margin
        /// over all children, left and centre ones included.
        /// </summary>
        private void FillPrefSizeList(List<PreferredSizeData> prefSizelist, Rectangle bounds)
        {
            this.maxIntegralHeight = 0;
            this.sumLastWidth = 0;

            PreferredSizeData data;
            foreach (RadElement element in this.GetChildren(ChildrenListOptions.Normal))
            {
                data = new PreferredSizeData(element, bounds);
                prefSizelist.Add(data);
                if (this.GetInvariantPosition(element.Alignment) == ElementPosition.Last)
                {
                    this.sumLastWidth += data.PreferredSize.Width + element.Margin.Horizontal;
                }
                this.maxIntegralHeight = Math.Max(this.maxIntegralHeight,
                    data.PreferredSize.Height + element.Margin.Vertical);
            }
        }

        /// <summary>
        /// Right alignments, and any value outside the six listed cases, fall through to Last.
        /// </summary>
        private ElementPosition GetInvariantPosition(ContentAlignment alignment)
        {
            ElementPosition result;
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    result = ElementPosition.First;
                    break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    result = ElementPosition.Middle;
                    break;
                default:
                    result = ElementPosition.Last;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Extent along the row: width plus the left and right margins. Example: 16 wide with a
        /// margin of 1 on each side gives 18.
        /// </summary>
        private int GetInvariantLength(Size size, System.Windows.Forms.Padding margin)
        {
            return size.Width + margin.Horizontal;
        }

        /// <summary>
        /// Children that are not auto-sized are only moved to the offset and keep their size.
        /// Auto-sized ones start from their preferred size, which is clamped to the available area
        /// when IsFitInSize holds. The location is always x equal to offset and y zero.
        /// </summary>
        private void SetElementBoundsAuto(Rectangle bounds, PreferredSizeData data, int offset)
        {
            Point location = new Point(offset, 0);
            if (data.Element.AutoSize)
            {
                // calculate maximum size that an element can occupy
                Size size = data.PreferredSize;
                if (this.IsFitInSize())
                {
                    // The available area is the bounds minus the layout border and the child's
                    // margin. Size.Empty as the minimum lets the child shrink to zero.
                    Size maxSize = Size.Subtract(bounds.Size,
                                this.LayoutEngine.GetBorderSize());
                    maxSize = Size.Subtract(maxSize, data.Element.Margin.Size);
                    size = TelerikLayoutEngine.CheckSize(size, maxSize, Size.Empty);
                }
                // subtract 'Margin' property of the child.
                Size adjustedSize = Size.Subtract(this.Size, data.Element.Margin.Size);

                // Adjust the size only if the element is aligned to the left.
                if (this.GetInvariantPosition(data.Element.Alignment) == ElementPosition.First)
                {
                    // Left-aligned children take the remaining width and the row height. Example:
                    // parent width 300, this margin horizontal 4, child margin width 2 and
                    // sumLastWidth 36 give 300-4-2-36 = 258. With maxIntegralHeight 26 and a child
                    // vertical margin of 2, the height is 24. Without a parent, the starting width
                    // is this element's width minus the child margin.
                    if (this.Parent != null)
                    {
                        Size parentSize = this.Parent.Size;
                        adjustedSize.Width = parentSize.Width - this.Margin.Horizontal;
                        adjustedSize.Width = adjustedSize.Width - data.Element.Margin.Size.Width;
                    }
                    size.Width = adjustedSize.Width - this.sumLastWidth;
                    size.Height = this.maxIntegralHeight - data.Element.Margin.Vertical;
                }

                data.Element.SetBounds(new Rectangle(location, size));
            }
            else
            {
                data.Element.Location = location;
            }
        }

        /// <summary>
        /// Margins are not added here, unlike in sumLastWidth and maxIntegralHeight. An empty list
        /// gives 0 by 0. The method is virtual, so derived layouts can change how the total is
        /// measured.
        /// </summary>
        protected virtual Size GetChildrenListSize(List<PreferredSizeData> list)
        {
            int sumWidth = 0;
            int maxheight = 0;
            for (int i = 0; i < list.Count; i++)
            {
                PreferredSizeData data = list[i];
                sumWidth += data.PreferredSize.Width;

                if (maxheight < data.PreferredSize.Height)
                {
                    maxheight = data.PreferredSize.Height;
                }
            }

            return new Size(sumWidth, maxheight);
        }

        #endregion
    }
}
