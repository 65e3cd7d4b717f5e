/*
 * Each member's value is the number of sort states cycled through: three or two.
 */
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.NewTableModel
{
		public enum SortOrderModel
		{ ThreeState=3, TwoState=2 }
}
