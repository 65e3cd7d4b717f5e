/*
 * Stands in as an IKernel that holds no data: it has no rows, no expansion and no sort column, and
 * its connection and disposal calls do nothing.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

namespace torneTec.BusNavigator.MonitoringControl
{
    public class DummyKernel : IKernel
    {
        private readonly bool hasInverseComparer;
        /// <summary>
        /// The flag is only reported back through HasInverseComparer. It defaults to false, which
        /// QuerySortOrder elsewhere maps to ascending.
        /// </summary>
        public DummyKernel(bool hasInverseComparer = false)
        {
            this.hasInverseComparer = hasInverseComparer;
        }

        public void Expand(int totalPosition)
        {
            // NOP
        }

        public void Collapse(int totalPosition)
        {
            // NOP
        }

        public bool IsExpanded(int totalPosition)
        {
            return false;
        }

        public int Count
        {
            get { return 0; }
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            // Returns a new empty list for any range and any columns, which matches Count being
            // zero.
            return new List<ILineData>();
        }

        public void Connect()
        {
            // NOP
        }

        public void Disconnect()
        {
            // NOP
        }

        public void Dispose()
        {
            // NOP
        }

        #region Implementation of ITableModelManipulation

        public object SyncRoot
        {
            // Each call returns a new object, so two callers locking SyncRoot never wait for each
            // other.
            get { return new object(); }
        }

        #endregion

        #region Implementation of IListSortable

        public bool HasInverseComparer
        {
            get
            {
                return hasInverseComparer;
            }
        }

        public void IncrementSorting(int property)
        {
            throw new NotImplementedException();
        }

        public SortOrder QuerySortOrder(int property)
        {
            // Returns None for every property, as no column is sorted.
            return SortOrder.None;
        }

        #endregion
    }
}
