using System;
using System.Collections.Generic;
using System.Text;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using VirtualTreeListViewInterfaces;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;

namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated
{
    /// <summary>
    /// A SortedView kernel
    /// </summary>
    public partial class FLXStaticView<DecoderType> : IKernel where DecoderType : IFLXDatagramDecoder
    {
        // because to this kernel its not possible to add new messages (the count of messages is static)
        // these IDs stores the first occurence of a message with this ID
        // this is used to count the occurence of each ID

        private IDataService<FLXDatagram, DecoderType> service;
        /// <summary>
        /// Cached array of the service; ConnectInternal refreshes it and DisconnectInternal sets it
        /// to null.
        /// </summary>
        private FLXDatagram[] directAccess;
        private DecoderType decoder;
        /// <summary>
        /// Holds buffer indices ordered by the service comparer; the tree must be resorted whenever
        /// the sort property or direction changes.
        /// </summary>
        private IIndexedSorted<int> currentMessages;
        private readonly Dictionary<FLX_Identifier, int> currentIDs;
        private Dictionary<FLX_Identifier, int> exChildCounts;
        // the current sort direction (true means descending)
        private bool hasInverseComparer;
        /// <summary>
        /// Sorter passed to Resort on every sort change.
        /// </summary>
        private ISorter sorter = new DownCastSorter();

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="index">The indexer implementation</param>
        /// 
        /// <param name="inverseComparer">The initial sort order (true means descending)</param>
        public FLXStaticView(IDataService<FLXDatagram, DecoderType> index, bool inverseComparer)
        {
            this.service = index;
            this.directAccess = index.DirectAccess;
            this.hasInverseComparer = inverseComparer;
            currentMessages = new OrderStatisticTree<int>(service.GetCurrentComparer(inverseComparer));
            this.currentIDs = new Dictionary<FLX_Identifier, int>();
            this.exChildCounts = new Dictionary<FLX_Identifier, int>();
            decoder = index.Decoder;
            ConnectInternal();
        }
        /// <summary>
        /// true, if descending
        /// </summary>
        public bool HasInverseComparer
        {
            get { return this.hasInverseComparer; }
        }

        private void ConnectInternal()
        {
            this.directAccess = service.DirectAccess;
            // Each call adds handlers again; calling Connect twice without Disconnect delivers
            // every event twice.
            service.BufferIndexedValueEventSupport.ElementAdded += ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced += ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing += ElementReplacing;
        }

        private void DisconnectInternal()
        {
            this.directAccess = null;
            service.BufferIndexedValueEventSupport.ElementAdded -= ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced -= ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing -= ElementReplacing;
        }

        #region IKernel Members

        /// <summary>
        /// Expands a message with dynamic payload to access the dynamic signals
        /// </summary>
        /// <param name="totalPosition">the ListView-TotalPosition</param>
        public void Expand(int totalPosition)
        {
            // All tree access runs under the service SyncRoot, because the buffer event handlers
            // change the same tree.
            lock (service.SyncRoot)
            {
                KernelHelper.Expand(service, currentMessages, totalPosition);
            }
        }

        /// <summary>
        /// Collapses a message with dynamic payload
        /// </summary>
        /// <param name="totalPosition">the ListView-TotalPosition</param>
        public void Collapse(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                KernelHelper.Collapse(currentMessages, totalPosition); 
            }
        }

        /// <summary>
        /// Gets the count of messages insert so far
        /// </summary>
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

        /// <summary>
        /// Gets the specific messages in a well formed shape
        /// </summary>
        /// <param name="fromTotalPosition">the ListView-TotalPosition to start from</param>
        /// <param name="toTotalPosition">the ListView-TotalPosition where to stop</param>
        /// <returns>a list of data</returns>
        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            IList<Property?> p = new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; i++)
            {
                // The int column ids are cast straight to Property; values outside the enum pass
                // through unchecked.
                p.Add((Property)properties[i]);
            }
            return GetLineData(fromTotalPosition, toTotalPosition, p);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
        {
            lock (service.SyncRoot)
            {
                return KernelHelper.GetLineData(currentMessages, service, fromTotalPosition, toTotalPosition, properties, 0, service.ServiceProvider);
            }
        }

        /// <summary>
        /// Releases the kernel so that a new different kernel can be created
        /// </summary>
        /// <remarks>This must be implemented because the dispose method is from the 
        /// ITableModel interface used to release all non static viewmodes!</remarks>
        public void Dispose()
        {
            // Only dynamic services are disconnected here; a static one keeps its handlers after
            // Dispose.
            if (service.IsDynamic)
                DisconnectInternal();
        }

        /// <summary>
        /// Connect kernel to dataservice
        /// </summary>
        public void Connect()
        {
            this.ConnectInternal();
        }

        /// <summary>
        /// Disconnect kernel from dataservice
        /// </summary>
        public void Disconnect()
        {
            this.DisconnectInternal();
        }

        /// <summary>
        /// The object to sync 
        /// </summary>
        public object SyncRoot
        {
            get { return service.SyncRoot; }
        }

        #endregion

        // sets the new sort order an resorts all messages according to it
        private void SetSorting(Property? p)
        {
            // The property is set on the shared service first, because GetCurrentComparer builds
            // the comparer from it.
            this.service.Indexee = p;
            currentMessages.Resort(service.GetCurrentComparer(hasInverseComparer), sorter);
        }

        // calculates the next sort order on the given column
        /// <summary>
        /// Calculates the sorting for a specific column
        /// </summary>
        /// <param name="property">the property of the column</param>
        public void IncrementSorting(int property)
        {
            lock (service.SyncRoot)
            {
                Property p = (Property)property;
                Property? c = service.Indexee;
                // Updates both the sort property and the direction flag by ref, from the clicked
                // column and the current state.
                KernelHelper.CalcSorting(p, ref c, ref hasInverseComparer);
                SetSorting(c);
            }
        }

        // returns the current sort direction for for the given column
        /// <summary>
        /// Indicates whether a column is sorted and ascending/descending
        /// </summary>
        /// <param name="property">the property of the column</param>
        /// <returns>if the table is sorted by this column and its direction</returns>
        public SortOrder QuerySortOrder(int property)
        {
            lock (service.SyncRoot)
            {
                Property p = (Property)property;
                Property? c = service.Indexee;
                // With no sort property set, every column reports None.
                if (c.HasValue)
                {
                    if (p == service.Indexee.Value)
                    {
                        return ((hasInverseComparer) ? (SortOrder.Descending) : (SortOrder.Ascending));
                    }
                }
                return SortOrder.None;
            }

        }
    }
}
