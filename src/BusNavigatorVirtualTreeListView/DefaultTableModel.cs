/*
 * Acts as an empty table model: it always reports zero rows, no expanded lines and no sort order,
 * and it ignores expand, collapse and sorting requests.
 */
using System.Collections.Generic;
using System.Collections;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView
{
    public class DefaultTableModel : ITableModel, VirtualTreeListViewInterfaces.ITableModelManipulation, VirtualTreeListViewInterfaces.IListSortable
    {
        #region ITableModel Members
        private object syncRoot;

        public void Expand(int totalPosition)
        {
        }

        public void Collapse(int totalPosition)
        {
        }

        public bool IsExpanded(int totalPosition)
        {
            return false;
        }

        public int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns a new empty list on every call, whatever range or properties are asked for,
        /// which matches Count being zero.
        /// </summary>
        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            return new List<ILineData>();
        }

        public void IncrementSorting(int property)
        {
        }

        /// <summary>
        /// Every property reports None, because IncrementSorting keeps no sort state.
        /// </summary>
        public SortOrder QuerySortOrder(int property)
        {
            return SortOrder.None;
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }
        #endregion
    }
}
