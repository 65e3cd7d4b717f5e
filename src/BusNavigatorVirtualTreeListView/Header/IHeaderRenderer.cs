/*
 * Draws one column header into given bounds with text, padding, hot and pressed states and a sort
 * mark, and reports its preferred height.
 */
using System.Drawing;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Header
{
    public interface IHeaderRenderer
    {
        void RenderHeader(GraphicsWrapper g, Rectangle headerBounds, string text, int padding, bool hot, bool pressed, HeaderControl.SortMark sortMark);
        int GetPreferredHeight(GraphicsWrapper g);
    }

}
