/*
 * Draws one column header: a button face, pushed or normal, then a small sort triangle at the
 * right edge when the column is sorted, then the caption in whatever width the triangle leaves.
 * GetPreferredHeight sizes the header from the same static caption font, which every renderer
 * instance shares, plus padding above and below.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Header
{
    public class StandardHeaderRenderer : IHeaderRenderer
    {
        private const int ARROW_THICKNESS = 10;
        private const int SORT_ARROW_HEIGHT = 5;
        private static Font captionFont = SystemFonts.DefaultFont;

        private const int PADDING = 2;
        public void RenderHeader(GraphicsWrapper g, Rectangle headerBounds, string text, int padding, bool hot, bool pressed, HeaderControl.SortMark sortMark)
        {
            g.DrawButton(headerBounds, pressed ? ButtonState.Pushed : ButtonState.Normal);


            // Stays empty when there is no sort mark, so the caption keeps the full header width.
            Size arrowSize = Size.Empty;
            // Draw arrow if sorting column
            if (sortMark != HeaderControl.SortMark.None)
            {
                // Sorting arrow is always very small
                arrowSize = new Size(ARROW_THICKNESS, SORT_ARROW_HEIGHT);

                // NOTE: this clipping behaves a bit strange, sometimes arrows are drawn outside the header...
                var arrowBounds = new Rectangle(
                    Math.Max(headerBounds.Left, headerBounds.Right - ARROW_THICKNESS - SORT_ARROW_HEIGHT),
                    headerBounds.Top,
                    arrowSize.Width,
                    headerBounds.Height);

                // For a header spanning x 0 to 100, arrowBounds starts at 100 - 10 - 5 = 85 and is
                // 10 wide, so the triangle sits between 85 and 95. The Math.Max keeps its left
                // edge from going past the header's left edge on very narrow headers.
                PaintArrow(g, arrowBounds, sortMark == HeaderControl.SortMark.Ascending, SystemColors.ControlText);
            }


            // With a sort arrow, the text loses the arrow width plus a 5 pixel gap. A 100 wide
            // header leaves 100 - (10 + 5) = 85 for the caption.
            var textBounds = new Rectangle(
                headerBounds.Left,
                headerBounds.Top,
                headerBounds.Width - (arrowSize.IsEmpty ? 0 : arrowSize.Width+5),
                headerBounds.Height);

            using (Brush b = new SolidBrush(SystemColors.ControlText))
            {
                g.DrawString(text, captionFont, b, textBounds);
            }
        }

        private static void PaintArrow(GraphicsWrapper g, Rectangle r, bool up, Color c)
        {
            // Ascending uses offset 5, so the apex is on top and the base 5 pixels lower.
            // Descending uses -4, so the base is above the apex. Subtracting offset/2 centres the
            // triangle vertically: for a 40 high rectangle at top 0, ascending starts at 20 - 2 =
            // 18 with its base at 23, and descending starts at 20 + 2 = 22 with its base at 18.
            int middle = r.Left + r.Width/2;
            int offset = up ? SORT_ARROW_HEIGHT : -SORT_ARROW_HEIGHT + 1;
            int start = r.Top + r.Height/2 - offset/2;

            using (Brush b = new SolidBrush(c))
            {
                g.FillPolygon(b, new[]
                                     {
                                         new Point(middle, start),
                                         new Point(middle + offset, start + offset),
                                         new Point(middle - offset, start + offset)
                                     });
            }
        }

        /// <summary>
        /// Calculates a preferred height from the given GraphicsWrapper. This method
        /// is reasonably fast, so it can be called consistently.
        /// </summary>
        public int GetPreferredHeight(GraphicsWrapper g)
        {
            // The font height in pixels for this GraphicsWrapper, plus 2 pixels above and below,
            // rounded up.
            return (int) Math.Ceiling(captionFont.GetHeight(g) + PADDING*2);
        }
    }
}
