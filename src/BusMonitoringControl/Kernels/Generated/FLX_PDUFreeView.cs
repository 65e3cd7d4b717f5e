/*
 * Keeps a flat, sortable list of FLX_PDU datagram positions from a data service, which can be
 * seeded with a contiguous range of positions. The positions sit in an order-statistic tree
 * ordered by the service's comparer. While connected, the service's add and replace events insert
 * and remove positions so that the tree follows the buffer. Expand, Collapse, Count and
 * GetLineData delegate to KernelHelper under the service's SyncRoot. The sort column lives on the
 * service as Indexee and the direction lives here in hasInverseComparer; changing either resorts
 * the tree.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.DataStructures;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.BusMonitoringControl.Data;

namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated
{
    public class FLX_PDUFreeView<DecoderType> : IKernel, IDisposable
where  DecoderType : IFLX_PDUDatagramDecoder
    {
        readonly IDataService <FLX_PDUDatagram, DecoderType> index;
        /// <summary>
        /// Buffer positions in display order, ordered by the service comparer.
        /// </summary>
        IIndexedSorted<int> messages;
        readonly ISorter sorter = new DownCastSorter();

        bool hasInverseComparer;

        public bool HasInverseComparer { get { return hasInverseComparer; } }

        public FLX_PDUFreeView(IDataService<FLX_PDUDatagram, DecoderType> index, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
        {
            this.index = index;


            // The range is inclusive: start 3 and end 6 give length 4, holding 3, 4, 5 and 6. An
            // end one less than the start gives an empty array. Any lower end makes the length
            // negative, and the allocation throws OverflowException.
            int[] array = new int[initialValuesEnd - initialValuesStart + 1];
            int pos = 0;
            for (int i = initialValuesStart; i <= initialValuesEnd; ++i)
            {
            array[pos++] = i;
            }

            hasInverseComparer = inverseComparer;

            // The array is sorted with the same comparer the tree receives, so its order already
            // matches the tree's ordering when it is passed in.
            sorter.Sort(array, index.GetCurrentComparer(inverseComparer));

            messages = new OrderStatisticTree<int>(array, this.index.GetCurrentComparer(inverseComparer));
            ConnectInternal();
        }

        public FLX_PDUFreeView(IDataService<FLX_PDUDatagram, DecoderType> index, bool inverseComparer)
        {
            this.index = index;


            hasInverseComparer = inverseComparer;

            // The tree starts empty here, and positions arrive only through OnElementAdded once
            // ConnectInternal has subscribed it.
            messages = new OrderStatisticTree<int>(this.index.GetCurrentComparer(inverseComparer));
            ConnectInternal();
        }

        private void ConnectInternal()
        {
            index.BufferIndexedValueEventSupport.ElementAdded += OnElementAdded;
            index.BufferIndexedValueEventSupport.ElementReplacing += OnElementReplacing;
            index.BufferIndexedValueEventSupport.ElementReplaced += OnElementReplaced;
        }

        /// <summary>
        /// Here index is the buffer position passed by the event, which hides the service field of
        /// the same name.
        /// </summary>
        private void OnElementReplacing(object sender, int index)
        {
            // The position leaves the tree before its datagram is replaced and comes back in
            // OnElementReplaced. The comparer therefore places it again against its new contents.
            messages.Delete(index);
        }

        public void OnElementReplaced(object sender, int index)
        {
            OnElementAdded(sender, index);
        }

        public void OnElementAdded(object sender, int index)
        {
            // No lock is taken here, so the tree is changed on whatever thread raises the service
            // event.
            messages.Add(index);
        }

        public void Expand(int totalPosition)
        {
            lock (index.SyncRoot)
            {
                KernelHelper.Expand(index, messages, totalPosition);
            }
        }

        public void Collapse(int totalPosition)
        {
            lock (index.SyncRoot)
            {
                KernelHelper.Collapse(messages, totalPosition);
            }
        }

        public int Count
        {
            get
            {
                lock (index.SyncRoot)
                {
                    return KernelHelper.GetCount(messages);
                }
            }
        }

        private void SortBy(Property property, SortOrder order)
        {
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            IList<Property?> columns =
                new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; i++)
            {
                columns.Add((Property)properties[i]);
            }

            return GetLineData(fromTotalPosition, toTotalPosition, columns);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
                {
            lock (index.SyncRoot)
            {
                return
                    KernelHelper.GetLineData(messages, index, fromTotalPosition, toTotalPosition, properties, 0,
                                             index.ServiceProvider);
            }
            }

        public void Dispose()
            {
            // Unlike Disconnect, this takes no service lock and removes the handlers
            // unconditionally.
            DisconnectInternal();
        }

        private void DisconnectInternal()
        {
            index.BufferIndexedValueEventSupport.ElementAdded -= OnElementAdded;
            index.BufferIndexedValueEventSupport.ElementReplaced -= OnElementReplaced;
            index.BufferIndexedValueEventSupport.ElementReplacing -= OnElementReplacing;
        }

        /// <summary>
        /// Calling Connect twice without Disconnect subscribes each handler twice, so every added
        /// element would be inserted twice.
        /// </summary>
        public void Connect()
        {
            lock (index.SyncRoot)
            {
                ConnectInternal();
            }
        }

        public void Disconnect()
        {
            lock (index.SyncRoot)
            {
                DisconnectInternal();
            }
        }

        public object SyncRoot
        {
            get { return index.SyncRoot; }
        }

        private void SetSorting(Property? p)
        {
            index.Indexee = p;
            // Indexee is set before GetCurrentComparer is called, so the comparer is fetched after
            // the sort column changes.
            messages.Resort(index.GetCurrentComparer(hasInverseComparer), sorter);
        }

        #region Implementation of IListSortable

        public void IncrementSorting(int property)
        {
            lock (index.SyncRoot)
            {
                var prop = (Property)property;
                var p = index.Indexee;

                // CalcSorting may change both the column and the direction flag through ref before
                // SetSorting applies them. The lock makes Count and GetLineData wait until the
                // resort ends.
                KernelHelper.CalcSorting(prop, ref p, ref hasInverseComparer);

                SetSorting(p);
            }
        }

        public SortOrder QuerySortOrder(int property)
        {
            lock (index.SyncRoot)
            {
                var prop = (Property)property;

                var p = index.Indexee;
                // The null check guards .Value, so with no sort column set every property reports
                // None.
                if (p != null && (prop == index.Indexee.Value))
                {
                    // Direction flag true reports Descending, false reports Ascending.
                    return hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }

                return SortOrder.None;
            }
        }

        #endregion
    }
}
