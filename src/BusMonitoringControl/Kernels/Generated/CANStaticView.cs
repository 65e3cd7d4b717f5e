/*
 * Presents CAN datagrams held by a data service as a sortable flat list of buffer positions. The
 * positions live in an order-statistic tree that is ordered by the service's comparer. While
 * connected, the service's add, replacing and replaced events are wired to handlers of this class.
 * Expand, Collapse, Count and GetLineData all go through KernelHelper under the service's
 * SyncRoot. The sort column is kept on the service as Indexee, the direction is kept here in
 * hasInverseComparer, and changing either resorts the tree.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.DataStructures;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.BusMonitoringControl.Data;

namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated
{
    public partial class CANStaticView<DecoderType> : IKernel, IDisposable
        where  DecoderType : ICANDatagramDecoder
    {
        readonly IDataService<CANDatagram, DecoderType> service;
        /// <summary>
        /// Array exposed by the service; it is taken again on every connect and set to null on
        /// every disconnect.
        /// </summary>
        CANDatagram[] directAccess;
        readonly DecoderType decoder;

        /// <summary>
        /// Buffer positions in display order. The tree starts empty and is ordered by the service
        /// comparer in the direction given to the constructor.
        /// </summary>
        readonly IIndexedSorted<int> currentMessages;
        readonly Dictionary<CAN_Identifier, int> currentIDs;
        Dictionary<CAN_Identifier, int> exChildCounts;

        bool hasInverseComparer;

        readonly ISorter sorter = new DownCastSorter();

        public CANStaticView(IDataService<CANDatagram, DecoderType> index, bool inverseComparer)
        {
            this.service = index;

            directAccess = index.DirectAccess;

            hasInverseComparer = inverseComparer;

            currentMessages = new OrderStatisticTree<int>(this.service.GetCurrentComparer(inverseComparer));
            currentIDs = new Dictionary<CAN_Identifier, int>();
            exChildCounts = new Dictionary<CAN_Identifier, int>();

            decoder = index.Decoder;

            // Also reloads directAccess, which is assigned above from the same service.
            ConnectInternal();
        }

        public bool HasInverseComparer { get { return hasInverseComparer; } }

        private void ConnectInternal()
        {
            // Taken again here so that a reconnect after DisconnectInternal sees the service's
            // current array rather than null.
            directAccess = service.DirectAccess;
            service.BufferIndexedValueEventSupport.ElementAdded += ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced += ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing += ElementReplacing;
        }

        private void DisconnectInternal()
        {
            directAccess = null;
            service.BufferIndexedValueEventSupport.ElementAdded -= ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced -= ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing -= ElementReplacing;
        }

        public void Expand(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                KernelHelper.Expand(service, currentMessages, totalPosition);
            }
        }

        public void Collapse(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                KernelHelper.Collapse(currentMessages, totalPosition);
            }
        }
        public int Count
        {
            get
            {
                lock (service.SyncRoot)
                {
                    return KernelHelper.GetCount(currentMessages);
                }
            }
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            IList<Property?> columns =
                new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; i++)
            {
                // Each int becomes a non-null Property? in the same order, so a list of three ints
                // gives three columns.
                columns.Add((Property)properties[i]);
            }

            return GetLineData(fromTotalPosition, toTotalPosition, columns);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
        {
            // The service's SyncRoot is held for the whole read. It is the same object that
            // Expand, Collapse, Count and the sorting methods lock.
            lock (service.SyncRoot)
            {
                return
                    KernelHelper.GetLineData(currentMessages, service, fromTotalPosition, toTotalPosition, properties, 0,
                                             service.ServiceProvider);
            }
        }

        public void Dispose()
        {
            // Handlers are removed only when the service is dynamic. For a service that is not
            // dynamic, Dispose leaves the subscriptions made in the constructor in place.
            if (service.IsDynamic) DisconnectInternal();
        }

        /// <summary>
        /// Connect and Disconnect take no lock. Calling Connect twice without a Disconnect in
        /// between subscribes each handler twice.
        /// </summary>
        public void Connect()
        {
            ConnectInternal();
        }

        public void Disconnect()
        {
            DisconnectInternal();
        }

        public object SyncRoot
        {
            get { return service.SyncRoot; }
        }

        private void SetSorting(Property? p)
        {
            // Indexee is assigned before GetCurrentComparer is called, so the comparer is fetched
            // after the sort column changes. The existing positions are then reordered with it.
            service.Indexee = p;
            currentMessages.Resort(service.GetCurrentComparer(hasInverseComparer), sorter);
        }

        #region Implementation of IListSortable

        public void IncrementSorting(int property)
        {
            lock (service.SyncRoot)
            {
                var prop = (Property)property;
                var p = service.Indexee;

                // CalcSorting may change both the column p and the direction flag through ref, and
                // SetSorting then applies the result. Count and GetLineData take the same lock, so
                // they wait until the resort ends.
                KernelHelper.CalcSorting(prop, ref p, ref hasInverseComparer);

                SetSorting(p);
            }
        }

        public SortOrder QuerySortOrder(int property)
        {
            lock (service.SyncRoot)
            {
                var prop = (Property)property;

                var p = service.Indexee;
                // The null check guards the .Value access, so with no sort column every property
                // reports None.
                if (p != null && (prop == service.Indexee.Value))
                {
                    return hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }

                return SortOrder.None;
            }
        }

        #endregion
    }
}
