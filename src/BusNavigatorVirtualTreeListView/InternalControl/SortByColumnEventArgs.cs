using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl
{
    /// <summary>
    /// Pairs a column with the sort order applied to it. The order is read back through SortOrder.
    /// </summary>
    public struct SortByColumnEventArgs
    {
        public SortByColumnEventArgs(IColumn column, SortOrder sortOrder)
        {
            this.column = column;
            this.sortOrder = sortOrder;


        }

        private IColumn column;
        private SortOrder sortOrder; 

        public IColumn Column { get { return column; } }
        public SortOrder SortOrder { get { return sortOrder; } }
    }
}
