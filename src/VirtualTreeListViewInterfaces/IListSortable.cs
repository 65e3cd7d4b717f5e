/*
 * Sorting by integer property id: advance a property's sort state, or query its current SortOrder.
 */
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

namespace VirtualTreeListViewInterfaces {
  public interface IListSortable {
    void IncrementSorting(int property);
    SortOrder QuerySortOrder(int property);
  }
}
