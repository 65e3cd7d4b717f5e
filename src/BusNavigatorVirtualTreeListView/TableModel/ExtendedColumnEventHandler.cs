/*
 * Event handler signature whose details arrive as ExtendedColumnEventArgs.
 */
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
    public delegate void ExtendedColumnEventHandler(object sender, ExtendedColumnEventArgs args);
}
