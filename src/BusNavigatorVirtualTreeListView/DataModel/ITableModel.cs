/*
 * Row source for a tree-list view: Count rows, fetched as ILineData for a range of total positions
 * and a list of property ids, with a SyncRoot object.
 */
using System;
using System.Collections.Generic;
using VirtualTreeListViewInterfaces;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel
{
    public interface ITableModel : ITableModelManipulation
    {
        object SyncRoot { get; }

        Int32 Count { get; }
        List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties);
    }
}
