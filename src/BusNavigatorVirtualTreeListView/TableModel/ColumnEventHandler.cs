/*
 * Event handler signature whose details arrive as ColumnEventArgs.
 */
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
    public delegate void ColumnEventHandler(object sender, ColumnEventArgs args);
}
