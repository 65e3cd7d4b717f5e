/*
 * Presents LIN datagrams from a data service as a sortable table, using an order-statistic tree of
 * buffer positions ordered by the service's current comparer. Unlike the FlexRay view it defines
 * its own event handlers. A replacing event deletes the position, and a replaced or added event
 * inserts it again. One constructor starts with an empty tree, and the other seeds it with a
 * contiguous, inclusive range of positions. Every table operation locks the service's SyncRoot and
 * delegates to KernelHelper; sorting changes the service's Indexee and re-sorts the tree in place.
 */
using System;
using System.Collections;
using torneTec.BusNavigator;
using torneTec.BusNavigator.Monitoring;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using System.Collections.Generic;
using VirtualTreeListViewInterfaces;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.DataStructures.Interface;


namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated
{
    #region LINFreeView

    public class LINFreeView<DecoderType> : IKernel, ITableModel, ITableModelManipulation, IListSortable where DecoderType : ILINDatagramDecoder
    {
        private IDataService<LINDatagram, DecoderType> index;
        /// <summary>
        /// Buffer positions in the order of the comparer from GetCurrentComparer.
        /// </summary>
        private IIndexedSorted<int> messages;
        private bool hasInverseComparer = false;
        public bool HasInverseComparer
        {
            get { return hasInverseComparer; }

        }
        ISorter sorter = new DownCastSorter();

        public LINFreeView(IDataService<LINDatagram, DecoderType> index, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
        {
            this.index = index;
            // The range is inclusive: start 5 and end 8 give four entries, 5, 6, 7 and 8; end
            // equal to start minus one gives an empty array, and a smaller end makes the size
            // negative, which throws OverflowException.
            int[] directValues = new int[initialValuesEnd - initialValuesStart + 1];
            int cnt = 0;
            for (int i = initialValuesStart; i <= initialValuesEnd; ++i)
            {
                directValues[cnt++] = i;
            }
            hasInverseComparer = inverseComparer;

            // The array is sorted with the same comparer the tree is built with, so the seeded
            // order matches the order later insertions follow.
            sorter.Sort<int>(directValues, index.GetCurrentComparer(inverseComparer));
            this.messages = new OrderStatisticTree<int>(directValues, index.GetCurrentComparer(inverseComparer));
            // Handlers are attached only after seeding, so positions arriving through events are
            // added to a fully built tree.
            this.ConnectInternal();
        }

        public LINFreeView(IDataService<LINDatagram, DecoderType> index, bool inverseComparer)
        {
            this.index = index;
            hasInverseComparer = inverseComparer;
            this.messages = new OrderStatisticTree<int>(index.GetCurrentComparer(inverseComparer));
            this.ConnectInternal();
        }


        private void ConnectInternal()
        {
            this.index.BufferIndexedValueEventSupport.ElementAdded += new IndexValueEventHandler(OnElementAdded);
            this.index.BufferIndexedValueEventSupport.ElementReplacing += new IndexValueEventHandler(OnElementReplacing);
            this.index.BufferIndexedValueEventSupport.ElementReplaced += new IndexValueEventHandler(OnElementReplaced);
        }

        /// <summary>
        /// Deleting during Replacing, while the old datagram is still in place, lets the sorted
        /// tree locate the position by comparison; OnElementReplaced then inserts it again so it
        /// lands where the new content sorts.
        /// </summary>
        private void OnElementReplacing(object sender, int index)
        {
            this.messages.Delete(index);
        }


        public void OnElementReplaced(object sender, int index)
        {
            OnElementAdded(sender, index);
        }

        public void OnElementAdded(object sender, int index)
        {
            // Insertion follows the comparer, so every row that sorts after the new position moves
            // down by one total position.
            this.messages.Add(index);
        }


        #region IKernel Members

        public void  Expand(int totalPosition)
        {
            lock (index.SyncRoot)
            {
                KernelHelper.Expand(this.index, this.messages, totalPosition);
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
                    return KernelHelper.GetCount(this.messages);
                } 
            }
        }

        private void SortBy(Property property, SortOrder order)
        {
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            IList<Property?> cpProperties = new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; ++i)
                cpProperties.Add((Property)properties[i]);

            return GetLineData(fromTotalPosition, toTotalPosition, cpProperties);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
        {
            lock (index.SyncRoot)
            {
                return KernelHelper.GetLineData(messages, index, fromTotalPosition, toTotalPosition, properties, 0, index.ServiceProvider);
            }
        }

        public void Dispose()
        {
            // Handlers are removed unconditionally here, whatever kind of service is attached.
            this.DisconnectInternal();
        }
        #endregion

        #region IKernel Members
        private void DisconnectInternal()
        {
            this.index.BufferIndexedValueEventSupport.ElementAdded -= new IndexValueEventHandler(OnElementAdded);
            this.index.BufferIndexedValueEventSupport.ElementReplaced -= new IndexValueEventHandler(OnElementReplaced);
            this.index.BufferIndexedValueEventSupport.ElementReplacing -= new IndexValueEventHandler(OnElementReplacing);
        }

        /// <summary>
        /// ConnectInternal already ran in the constructor, so Connect belongs after Disconnect;
        /// each extra call adds another set of handlers, and every added element would then be
        /// inserted once per set.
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
            // Unsubscribing under the same lock as every other operation keeps the handler set
            // from changing while another caller holds the service lock.
            lock (index.SyncRoot)
            {
                DisconnectInternal();
            }
        }

        public object SyncRoot
        {
            get { return this.index.SyncRoot; }
        }

        #endregion

        private void SetSorting(Property? p)
        {
            index.Indexee = p;
            // Indexee is set before the comparer is fetched, then the existing positions are
            // reordered with it through the DownCastSorter.
            this.messages.Resort(this.index.GetCurrentComparer(hasInverseComparer), sorter);    
        }

        public void IncrementSorting(int property)
        {
            lock (index.SyncRoot)
            {
                Property column = (Property)property;
                Property? indexee = index.Indexee;
                // CalcSorting may change the column and flip the direction; both results feed
                // SetSorting.
                KernelHelper.CalcSorting(column, ref indexee, ref hasInverseComparer);
                SetSorting(indexee);
            }
        }

        public SortOrder QuerySortOrder(int property)
        {
            lock (index.SyncRoot)
            {
                Property column = (Property)property;
                Property? indexee = index.Indexee;
                // The null check guards the cast below, which throws on a null Property?; a match
                // reports Descending when inverse and Ascending otherwise.
                if (indexee != null)
                {
                    if (column == (Property)this.index.Indexee)
                        return this.hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }
                return SortOrder.None;
            }
        }
    }
    #endregion
}
