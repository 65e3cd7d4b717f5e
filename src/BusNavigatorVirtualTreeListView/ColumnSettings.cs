/*
 * Plain mutable settings record for one column: an integer ID, a SortOrder and a width, with no
 * logic or validation of its own.
 */
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using System.Dynamic;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView
{
    public class ColumnSettings
    {
        public int ID
        {
            get;
            set;
        }

        public SortOrder SortOrder
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }
    }
}
