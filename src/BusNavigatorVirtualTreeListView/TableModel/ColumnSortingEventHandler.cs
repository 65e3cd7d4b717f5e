/*
 * Event handler signature whose details arrive as ColumnSortingEventArgs.
 */
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
    public delegate void ColumnSortingEventHandler(object sender, ColumnSortingEventArgs args);
}
