/*
 * Returns an IControl's Bounds moved to the origin, so bounds (40,20,100,30) become (0,0,100,30)
 * in the control's own coordinates.
 */
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp
{
    public static class ControlExtensions
    {
        public static Rectangle GetClientRectangle(this IControl c)
        {
            return new Rectangle(0, 0, c.Bounds.Width, c.Bounds.Height);
        }
    }
}
