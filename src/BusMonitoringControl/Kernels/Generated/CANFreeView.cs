/*
 * Keeps a flat, sorted list of CAN datagram buffer positions for a table view and keeps it in step
 * with the data service. The positions live in an order-statistic tree ordered by the comparer the
 * service gives for its current sort property and direction. Buffer events add, remove and re-add
 * positions as entries arrive or are replaced. Row queries, expand, collapse and count go through
 * KernelHelper while holding the service's SyncRoot. A sort change sets the service's sort
 * property and then resorts the tree with a fresh comparer.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusMonitoringControl.Data;

namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated {

    public class CANFreeView<DecoderType> : IKernel where DecoderType : ICANDatagramDecoder {


        private IDataService<CANDatagram, DecoderType> index;
        private IIndexedSorted<int> messages;
        /// <summary>
        /// Used both for the initial sort of a prefilled range and for every resort after a sort
        /// change.
        /// </summary>
        private ISorter sorter = new DownCastSorter();

        private bool hasInverseComparer;
        public bool HasInverseComparer { get { return hasInverseComparer; } }

        public CANFreeView(IDataService<CANDatagram, DecoderType> index, int initialValuesStart, int initialValuesEnd, bool inverseComparer) {
            this.index = index;
            
            // The range is inclusive, so start 3 and end 5 give {3, 4, 5}; end one below start
            // gives an empty array, and anything lower makes the length negative and the
            // allocation throws.
            int[] initialSet = new int[initialValuesEnd - initialValuesStart + 1];
            int p = 0;            
            for (int ptr = initialValuesStart; ptr <= initialValuesEnd; ++ptr) {
                initialSet[p++] = ptr;
            }
            hasInverseComparer = inverseComparer;            
            // The positions are put in comparer order before the tree is built from them, with the
            // same comparer the tree keeps for later inserts.
            sorter.Sort(initialSet, this.index.GetCurrentComparer(inverseComparer));
            messages = new OrderStatisticTree<int>(initialSet, this.index.GetCurrentComparer(inverseComparer));
            // Subscribes to buffer events only after the tree exists, since the handlers write
            // into it.
            ConnectInternal();
        }

        public CANFreeView(IDataService<CANDatagram, DecoderType> index, bool inverseComparer) {
            this.index = index;
            hasInverseComparer = inverseComparer;

            messages = new OrderStatisticTree<int>(this.index.GetCurrentComparer(inverseComparer));
            ConnectInternal();
        }

        private void ConnectInternal() {
            index.BufferIndexedValueEventSupport.ElementAdded += new IndexValueEventHandler(OnElementAdded);
            index.BufferIndexedValueEventSupport.ElementReplacing += new IndexValueEventHandler(OnElementReplacing);
            index.BufferIndexedValueEventSupport.ElementReplaced += new IndexValueEventHandler(OnElementReplaced);
        }

        /// <summary>
        /// Removes the position before the entry changes, and OnElementReplaced adds it back
        /// afterwards, so it is reinserted where its new content sorts.
        /// </summary>
        private void OnElementReplacing(object sender, int index) {
            messages.Delete(index);
        }

        public void OnElementReplaced(object sender, int index) {
            OnElementAdded(sender, index);
        }
        public void OnElementAdded(object sender, int index) {
            messages.Add(index);
        }        

        public void Expand(int totalPosition) {
            lock (index.SyncRoot) {
                KernelHelper.Expand(index, messages, totalPosition);
            }
        }

        public void Collapse(int totalPosition) {
            lock (index.SyncRoot) {
                KernelHelper.Collapse(messages, totalPosition);
            }
        }

        public int Count {
            get {
                lock (index.SyncRoot) {
                    return KernelHelper.GetCount(messages);
                }
            }
        }

        #region ITableModel implementation

        private void SortBy(Property property, SortOrder order) {
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties) {
            IList<Property?> columns = new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; ++i) {
                columns.Add((Property)properties[i]);
            }
            return GetLineData(fromTotalPosition, toTotalPosition, columns);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties) {
            lock (index.SyncRoot) {
                return KernelHelper.GetLineData(messages, index, fromTotalPosition, toTotalPosition, properties, 0, index.ServiceProvider);
            }
        }
        #endregion

        public void Dispose() {
            DisconnectInternal();            
        }

        private void DisconnectInternal() {
            // Fresh delegate instances unsubscribe the earlier ones because delegates with the
            // same target and method compare equal.
            index.BufferIndexedValueEventSupport.ElementAdded -= new IndexValueEventHandler(OnElementAdded);
            index.BufferIndexedValueEventSupport.ElementReplaced -= new IndexValueEventHandler(OnElementReplaced);
            index.BufferIndexedValueEventSupport.ElementReplacing -= new IndexValueEventHandler(OnElementReplacing);
        }

        /// <summary>
        /// The constructors already subscribe once, and each call adds another subscription of
        /// every handler, so it belongs after a Disconnect.
        /// </summary>
        public void Connect() {
            lock (index.SyncRoot) {
                ConnectInternal();
            }

        }

        public void Disconnect() {
            lock (index.SyncRoot) {
                DisconnectInternal();
            }
        }

        public object SyncRoot { get { return index.SyncRoot; } }

        /// <summary>
        /// Sets the service's sort property first, because the comparer requested next is built for
        /// whatever property the service then holds.
        /// </summary>
        private void SetSorting(Property? p) {            
            index.Indexee = p;            
            messages.Resort(index.GetCurrentComparer(hasInverseComparer), sorter);
        }

        public void IncrementSorting(int property) {
            lock (index.SyncRoot) {
                Property p = (Property)property;
                Property? idx = index.Indexee;
                // Computes the next sort property and direction from the clicked column, updating
                // idx and hasInverseComparer in place.
                KernelHelper.CalcSorting(p, ref idx, ref hasInverseComparer);
                SetSorting(idx);                
            }
        }

        public SortOrder QuerySortOrder(int property) {
            lock (index.SyncRoot) {
                Property p = (Property)property;
                // Only the column the service currently sorts by reports a direction; with no sort
                // property set, every column reports None.
                if (index.Indexee != null && p == index.Indexee)
                    return hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                return SortOrder.None;
            }
        }
    }
}
