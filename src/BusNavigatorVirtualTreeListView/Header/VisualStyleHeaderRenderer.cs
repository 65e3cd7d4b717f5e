/*
 * Draws column header cells with the system visual style: a normal, hot or pressed button
 * background, an optional sort arrow near the right edge, and the caption in the remaining width.
 * The five theme renderers live in static fields shared by all instances and are built by the
 * constructor when any of them is missing. Available reports whether visual styles are on and the
 * theme defines every element those renderers use, so callers can check it before constructing
 * one.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Header
{
  public class VisualStyleHeaderRenderer : IHeaderRenderer
  {
    /// <summary>
    /// False when visual styles are unsupported or any of the five elements that Initialize loads
    /// is undefined.
    /// </summary>
    public static bool Available
    {
      get
      {
        if (VisualStyleRenderer.IsSupported)
        {
          if (!VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.Item.Normal))
            return false;
          if (!VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.Item.Hot))
            return false;
          if (!VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.Item.Pressed))
            return false;
          if (!VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.SortArrow.SortedDown))
            return false;
          return VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.SortArrow.SortedUp);
        }
        return false;
      }
    }

    static VisualStyleRenderer headerRenderer = null;
    static VisualStyleRenderer headerHotRenderer = null;
    static VisualStyleRenderer headerPressedRenderer = null;

    static VisualStyleRenderer sortingDownRenderer = null;
    static VisualStyleRenderer sortingUpRenderer = null;

    static System.Drawing.Font headerFont = SystemFonts.DefaultFont;

    public VisualStyleHeaderRenderer()
    {
      // Builds the shared renderers on first construction; later instances reuse them.
      if ((headerRenderer == null) || (headerHotRenderer == null) || (headerPressedRenderer == null) ||
        (sortingDownRenderer == null) || (sortingUpRenderer == null))
      {
        Initialize();
      }
    }

    private static void Initialize() {
      headerRenderer = new VisualStyleRenderer(VisualStyleElement.Header.Item.Normal);
      headerHotRenderer = new VisualStyleRenderer(VisualStyleElement.Header.Item.Hot);
      headerPressedRenderer = new VisualStyleRenderer(VisualStyleElement.Header.Item.Pressed);

      sortingDownRenderer = new VisualStyleRenderer(VisualStyleElement.Header.SortArrow.SortedDown);
      sortingUpRenderer = new VisualStyleRenderer(VisualStyleElement.Header.SortArrow.SortedUp);
    }

    public void RenderHeader(GraphicsWrapper g, Rectangle headerBounds, string text, int padding, 
      bool hot, bool pressed, HeaderControl.SortMark sortMark)
    {
      // Pressed takes priority over hot.
      VisualStyleRenderer headerButtonRenderer = pressed ? headerPressedRenderer :
        hot ? headerHotRenderer : headerRenderer;

      headerButtonRenderer.DrawBackground(g, headerBounds);

      Size sortButtonSize = Size.Empty;
      switch (sortMark) {
        case HeaderControl.SortMark.None:
          break;
        case HeaderControl.SortMark.Ascending:
        case HeaderControl.SortMark.Descending:
          VisualStyleRenderer sortIndicatorRenderer = (sortMark == HeaderControl.SortMark.Descending) ?
            sortingDownRenderer : sortingUpRenderer;
          sortButtonSize = sortIndicatorRenderer.GetPartSize(g, ThemeSizeType.Draw);
          // The arrow sits 5 pixels inside the right edge but never left of the header's left
          // edge; e.g. bounds spanning 0..100 with a 9-pixel arrow place it at x 86.
          Rectangle sortButtonBounds = new Rectangle(Math.Max(headerBounds.Left, headerBounds.Right - sortButtonSize.Width - 5),
            headerBounds.Top, sortButtonSize.Width, headerBounds.Height);

          sortIndicatorRenderer.DrawBackground(g, sortButtonBounds);
          break;
        default:
          break;
      }
            // The caption width shrinks by the arrow width plus 5 when an arrow was drawn, so the
            // text does not run under it.
            Rectangle textBounds = new Rectangle(headerBounds.Left, headerBounds.Top,
                  headerBounds.Width - (sortButtonSize.IsEmpty ? 0 : sortButtonSize.Width + 5), headerBounds.Height);
            using (var brush = new SolidBrush(SystemColors.WindowText))
            {
                g.DrawString(text, headerFont, brush, textBounds);
            }
    }

    public int GetPreferredHeight(GraphicsWrapper g)
    {
      // Height comes from the normal header style's text metrics on the given graphics.
      return headerRenderer.GetTextMetrics(g).Height;
    }


  }
}
