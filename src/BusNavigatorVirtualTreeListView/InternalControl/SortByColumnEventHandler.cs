/*
 * Event handler signature whose details arrive as SortByColumnEventArgs.
 */
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl
{
    public delegate void SortByColumnEventHandler(object sender, SortByColumnEventArgs args);
}
