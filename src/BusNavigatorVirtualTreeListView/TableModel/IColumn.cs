/*
 * A table column: header text, numeric ID, and a settable width and sort order.
 */
using System;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
		public interface IColumn
		{
				String DisplayString { get; }
				Int32 ID { get; }
				Int32 Width { get; set;}
				SortOrder SortOrder {get;set;}
		}

}
