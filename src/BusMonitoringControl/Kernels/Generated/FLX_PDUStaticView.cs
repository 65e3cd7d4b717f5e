/*
 * Presents the datagrams held by a data service as a sortable, expandable table model. It keeps an
 * order-statistic tree of integer buffer positions, ordered by the comparer the service returns
 * for its current sort key and direction. Expand, collapse, count, line data and sorting all take
 * the service's SyncRoot lock and delegate to KernelHelper. The constructor builds the tree empty,
 * creates the two identifier dictionaries, caches the decoder and subscribes last to the service's
 * add, replace and replacing events. Changing the sort column updates the service's Indexee and
 * re-sorts the existing positions in place.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using torneTec.BusNavigator;
using torneTec.BusNavigator.Monitoring;
using torneTec.BusNavigator.MonitoringControl;

using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;

using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;

using torneTec.BusNavigator.Monitoring.DataService.Generated;

using VirtualTreeListViewInterfaces;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.DataStructures.Interface;

namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated
{
    #region FLX_PDUStaticView

    public partial class FLX_PDUStaticView<DecoderType> : IKernel, ITableModel, ITableModelManipulation, IListSortable where DecoderType : IFLX_PDUDatagramDecoder
    {
        private IDataService<FLX_PDUDatagram, DecoderType> service = null;
        private FLX_PDUDatagram[] directAccess = null;
        private DecoderType decoder = default(DecoderType);

        /// <summary>
        /// Buffer positions into the service, kept in the order of the service comparer;
        /// KernelHelper reads rows out of it by total position.
        /// </summary>
        private IIndexedSorted<int> currentMessages;
        private readonly Dictionary<FLX_PDU_Identifier, int> currentIDs;
        private Dictionary<FLX_PDU_Identifier, int> exChildCounts;

        /// <summary>
        /// True means descending; it selects the comparer variant and is flipped by CalcSorting
        /// through a ref argument.
        /// </summary>
        private bool hasInverseComparer = false;
        ISorter sorter = new DownCastSorter();

        public FLX_PDUStaticView(IDataService<FLX_PDUDatagram, DecoderType> index, bool inverseComparer)
        {
            this.service = index;
            this.directAccess = index.DirectAccess;

            hasInverseComparer = inverseComparer;
            // The comparer is fixed at construction for the current Indexee and direction, so a
            // later change of sort key only takes effect through SetSorting.
            this.currentMessages = new OrderStatisticTree<int>(service.GetCurrentComparer(inverseComparer));
           
            currentIDs = new Dictionary<FLX_PDU_Identifier, int>();
            exChildCounts = new Dictionary<FLX_PDU_Identifier, int>();

            this.decoder = index.Decoder;
            // Subscribing after the tree and dictionaries exist means no event can reach the
            // handlers before the state they use is built.
            this.ConnectInternal();
        }

        public bool HasInverseComparer
        {
            get { return hasInverseComparer; }

        }

        private void ConnectInternal()
        {
            // Re-read on every connect because DisconnectInternal sets the cached array to null.
            this.directAccess = service.DirectAccess;
            this.service.BufferIndexedValueEventSupport.ElementAdded += new IndexValueEventHandler(ElementAdded);
            this.service.BufferIndexedValueEventSupport.ElementReplaced += new IndexValueEventHandler(ElementReplaced);
            this.service.BufferIndexedValueEventSupport.ElementReplacing += new IndexValueEventHandler(ElementReplacing);
        }

        private void DisconnectInternal()
        {
            this.directAccess = null;
            // Removing with a newly built delegate works because delegates compare equal by target
            // and method.
            this.service.BufferIndexedValueEventSupport.ElementAdded -= new IndexValueEventHandler(ElementAdded);
            this.service.BufferIndexedValueEventSupport.ElementReplaced -= new IndexValueEventHandler(ElementReplaced);
            this.service.BufferIndexedValueEventSupport.ElementReplacing -= new IndexValueEventHandler(ElementReplacing);
        }

        #region IKernel Members

        public void Expand(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                // Expand is given the service as well as the tree, while Collapse below works on
                // the tree alone.
                KernelHelper.Expand(this.service, this.currentMessages, totalPosition);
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
                    return KernelHelper.GetCount(this.currentMessages);
                }
            }
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            // Casts each int column ID to a nullable Property so both overloads share the locked
            // implementation below.
            IList<Property?> cpProperties = new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; ++i)
                cpProperties.Add((Property)properties[i]);

            return GetLineData(fromTotalPosition, toTotalPosition, cpProperties);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
        {
            lock (service.SyncRoot)
            {
                return KernelHelper.GetLineData(currentMessages, service, fromTotalPosition, toTotalPosition, properties, 0, service.ServiceProvider);
            }
        }

        public void Dispose()
        {
            // Handlers are detached on Dispose only when the service is dynamic.
            if (service.IsDynamic)
                DisconnectInternal();
        }

        #endregion

        #region IKernel Members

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
            get { return this.service.SyncRoot; }
        }


        private void SetSorting(Property? p)
        {
            // The service's Indexee is set first and the comparer fetched afterwards, then the
            // positions already in the tree are reordered with it by the DownCastSorter.
            service.Indexee = p;
            this.currentMessages.Resort(this.service.GetCurrentComparer(hasInverseComparer),sorter);
            
        }

        public void IncrementSorting(int property)
        {
            lock (service.SyncRoot)
            {

                Property column = (Property)property;
                Property? indexee = service.Indexee;
                // CalcSorting may change both the sort column and the direction; the direction is
                // written straight into the field that SetSorting reads.
                KernelHelper.CalcSorting(column, ref indexee, ref hasInverseComparer);
                SetSorting(indexee);
            }
        }

        public SortOrder QuerySortOrder(int property)
        {
            lock (service.SyncRoot)
            {
                Property column = (Property)property;
                Property? indexee = service.Indexee;
                // Checked before the cast below, since casting a null Property? to Property throws
                // InvalidOperationException.
                if (indexee != null)
                {
                    // Only the current sort column reports a direction; any other column, or no
                    // sort key at all, yields None.
                    if (column == (Property)this.service.Indexee)
                        return this.hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }
                return SortOrder.None;
            }
        }
        #endregion
    }
    #endregion
}
