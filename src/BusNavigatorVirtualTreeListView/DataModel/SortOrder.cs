/*
 * Three sort states a column can hold: Ascending, Descending or None.
 */
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel
{
		public enum SortOrder
		{ Ascending, Descending, None }
}
