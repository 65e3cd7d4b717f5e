/*
 * Presents CAN datagrams held by a data service as a two-level table: one header row per CAN
 * identifier, with that identifier's datagram indices beneath it. Groups live in an
 * order-statistic tree whose element sizes are row counts, so a flat row number from the table
 * control resolves to a group and an offset inside it, where offset 0 is the header. Expand,
 * Collapse and GetLineData all rely on that mapping. Sorting either reorders the groups
 * (identifier column) or resorts the index list inside every group with the service's comparer.
 * Most public members lock the service's SyncRoot, and the view listens to the service's buffer
 * events from construction until Disconnect or Dispose.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.NewTableModel;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using VirtualTreeListViewInterfaces;

namespace torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated
{
    public partial class CANHierarchicalByIDView<DecoderType> : IKernel, ITableModel
            where DecoderType : ICANDatagramDecoder
    {

        /// <summary>
        /// Key of one group. Ordering uses only the identifier and ignores the visible flag, so two
        /// values with the same identifier compare equal whatever their visibility.
        /// </summary>
        private struct GroupValue : IComparable, IComparable<GroupValue>
        {
            public CAN_Identifier identifier;
            public bool visible;

            public GroupValue(CAN_Identifier identifier, bool visible)
            {
                this.identifier = identifier;
                this.visible = visible;
            }

            /// <summary>
            /// Visibility defaults to false, so HandleGroupLine prints an empty identifier cell for
            /// such a group.
            /// </summary>
            public GroupValue(CAN_Identifier identifier)
            {
                this.identifier = identifier;
                this.visible = false;
            }


            #region IComparable<GroupValue> Members

            public int CompareTo(GroupValue other)
            {
                return this.identifier.CompareTo(other.identifier);
            }

            /// <summary>
            /// Throws on a non-GroupValue argument because of the unchecked cast.
            /// </summary>
            public int CompareTo(Object obj)
            {
                return this.identifier.CompareTo(((GroupValue)obj).identifier);
            }

            #endregion

            public override string ToString()
            {
                return identifier.ToString();
            }

            public override int GetHashCode()
            {
                return this.visible.GetHashCode() + this.identifier.GetHashCode();
            }
        }


        IDataService<CANDatagram, DecoderType> service;
        CANDatagram[] directAccess;
        DecoderType decoder;

        /// <summary>
        /// One element per identifier group, pairing the key with the group's own sorted list of
        /// datagram indices. Each element's Size is the number of rows it occupies: 1 while
        /// collapsed, 1 plus the inner OverallSize while expanded. OverallSize of the tree is
        /// therefore the table's row count.
        /// </summary>
        IIndexedSorted<Pair<GroupValue, IIndexedSorted<int>>> currentIDs;
        
        /// <summary>
        /// Direction for the non-identifier sort column; the constructor argument only seeds this
        /// flag and applies no comparer.
        /// </summary>
        bool hasInverseComparer;
        /// <summary>
        /// Direction of the group order; starts false, matching the ascending PairComparer the tree
        /// is built with.
        /// </summary>
        bool hasIdentifierInverseComparer;

        ISorter sorter= new DownCastSorter();

        public CANHierarchicalByIDView(IDataService<CANDatagram, DecoderType> index, bool inverseComparer)
        {
            hasInverseComparer = inverseComparer;
            this.service = index;
            directAccess = index.DirectAccess;
            currentIDs = new OrderStatisticTree<Pair<GroupValue, IIndexedSorted<int>>>(new PairComparer<GroupValue, IIndexedSorted<int>>());
            decoder = index.Decoder;
            ConnectInternal();
        }

        public bool HasInverseComparer
        {
            get { return this.hasInverseComparer; }
        }

        /// <summary>
        /// Re-reads DirectAccess before subscribing, so a reconnect picks up the service's current
        /// buffer.
        /// </summary>
        void ConnectInternal()
        {
            this.directAccess = service.DirectAccess;
            service.BufferIndexedValueEventSupport.ElementAdded += ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced += ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing += ElementReplacing;

        }

        void DisconnectInternal()
        {
            service.BufferIndexedValueEventSupport.ElementAdded -= ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced -= ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing -= ElementReplacing;

        }

        /// <summary>
        /// A replaced slot is handled exactly like a newly added one.
        /// </summary>
        void ElementReplaced(Object sender, int index)
        {
            ElementAdded(sender, index);
        }

        public void Expand(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                int position;
                // position is the row offset inside the found group; 0 is the group header, and n
                // refers to inner row n-1.
                SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current = currentIDs.SelectElement(totalPosition, out position);
                if (position == 0)
                {
                    // Opening the header shows all inner rows at once. For example, a group with 3
                    // inner rows grows from size 1 to 4.
                    current.Size = 1+ current.Value.b.OverallSize;
                }
                else
                {
                    int oldSize = current.Value.b.OverallSize;
                    // Expands a nested row, then adds the inner list's size change to the group
                    // size so the outer tree's totals stay consistent.
                    KernelHelper.Expand(service, current.Value.b, position - 1);
                    int newSize = current.Value.b.OverallSize;
                    current.Size += newSize - oldSize;
                }
            }
        }

        public void Collapse(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                int position;
                SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current = currentIDs.SelectElement(totalPosition, out position);
                if (position == 0)
                {
                    // Closing the header hides every inner row, leaving only the header row
                    // itself.
                    current.Size = 1;
                }
                else
                {
                    int oldSize = current.Value.b.OverallSize;
                    KernelHelper.Collapse(current.Value.b, position - 1);
                    int newSize = current.Value.b.OverallSize;
                    // The inner list shrinks, so the difference is subtracted from the group size,
                    // keeping the outer tree's totals consistent.
                    current.Size -= oldSize - newSize;
                }
            }
        }

        #region ITableModel Members

        public int Count
        {
            get
            {
                lock (service.SyncRoot)
                {
                    return this.currentIDs.OverallSize;
                }
            }
        }

        private void SortBy(Property property, SortOrder order)
        {
            lock (service.SyncRoot)
            {
                if (property == Property.Identifier)
                {
                    // The identifier column has only two states (None counts as ascending): the
                    // group order and its flag flip together when the requested order differs.
                    if ((order == SortOrder.Descending) != this.hasIdentifierInverseComparer)
                    {
                        this.hasIdentifierInverseComparer = !this.hasIdentifierInverseComparer;
                        this.currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)this.currentIDs.Comparer).Inverse, this.sorter);
                    }
                }
                else
                {
                    IComparer<int> comparer;
                    // None clears the sort column and falls back to the service's non-inverted
                    // default comparer.
                    if (order == SortOrder.None)
                    {
                        service.Indexee = null;
                        comparer = service.GetCurrentComparer(false);
                        this.hasInverseComparer = false;
                    }
                    else
                    {
                        service.Indexee = property;
                        comparer = service.GetCurrentComparer(order != SortOrder.Ascending);
                        this.hasInverseComparer = (order != SortOrder.Ascending);
                    }
                    // Only the rows inside each group are reordered; the group order set by the
                    // identifier column stays as it is.
                    foreach (Pair<GroupValue, IIndexedSorted<int>> it in this.currentIDs.All)
                    {
                        it.b.Resort(comparer, this.sorter);
                    }
                }
            }

        }


        #region ITableModel Members

        public void SortBy(int column, SortOrder order)
        {
            // The column number is cast straight to Property, so column ids must match the enum
            // values.
            SortBy((Property)column, order);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
        {
            IList<Property?> propertyList = new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; i++)
            {
                propertyList.Add((Property)properties[i]);
            }

            return GetLineData(fromTotalPosition, toTotalPosition, propertyList);
        }
        #endregion

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
        {
            List<ILineData> result = new List<ILineData>();
            // The identifier slot becomes null for child rows, keeping the list length and column
            // positions equal to the header's. Only group headers receive the identifier.
            IList<Property?> subProperties = new List<Property?>(properties);
            if (subProperties.Contains(Property.Identifier))
            {
                subProperties[subProperties.IndexOf(Property.Identifier)] = null;
            }

            int position;
            // Enumerates groups starting with the one containing fromTotalPosition; position is
            // the offset inside that first group.
            IEnumerable<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> underlying = this.currentIDs.SelectSucceedingElements(fromTotalPosition, out position);

            IIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> outerIt = new EnumeratorIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>>(underlying.GetEnumerator());

            int totalPosition = fromTotalPosition;
            if (outerIt.HasNext)
            {
                SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current = outerIt.Next;
                // The range begins inside a group, so its header is skipped and inner rows start
                // at position-1.
                if (position > 0)
                {
                    int offset = position - 1;
                    HandleMainLines(subProperties, outerIt, offset, ref totalPosition, toTotalPosition, current, result);
                }
                else
                {
                    HandleGroupLine(properties, ref totalPosition, current, result);
                    // Inner rows are read only while the group is expanded (Size above 1).
                    if (current.Size > 1)
                    {
                        HandleMainLines(subProperties, outerIt, 0, ref totalPosition, toTotalPosition, current, result);
                    }
                }

               // Further groups are emitted until the requested last row is reached. totalPosition
               // counts rows already produced.
               while (totalPosition <= toTotalPosition && outerIt.HasNext)
                {
                    current = outerIt.Next;
                    HandleGroupLine(properties, ref totalPosition, current, result);
                    if (current.Size > 1)
                    {
                        HandleMainLines(subProperties, outerIt, 0, ref totalPosition, toTotalPosition, current, result);
                    }
                }
            }

            return result;
        }


        private void HandleMainLines(IList<Property?> subProperties, IIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> it, int position, ref int totalPosition, int maxTotalPosition, SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, List<ILineData> result)
        {
            // The end index is shifted by the same amount as the start. For example, with
            // totalPosition 10, maxTotalPosition 14 and position 2, inner rows 2 through 6 are
            // requested, matching outer rows 10 through 14. Depth 1 marks them as children.
            List<ILineData> subLines = KernelHelper.GetLineData(current.Value.b, service, position, position + maxTotalPosition - totalPosition, subProperties, 1, service.ServiceProvider);
            totalPosition += subLines.Count;

            foreach (ILineData line in subLines)
            {
                LineData lineData = (LineData)line;

                List<bool> parentPos = new List<bool>();
                // One connector flag for the outer level, true while another group follows, is put
                // in front of the flags KernelHelper produced. The iterator does not move inside
                // this loop, so every line of the group gets the same value.
                parentPos.Add(it.HasNext);
                parentPos.AddRange(line.ParentLines);
                
                
                lineData.ParentLines = parentPos.ToArray();
                result.Add(lineData);
            }
        }

        /// <summary>
        /// Takes position by ref and advances it by the single header row it adds.
        /// </summary>
        private void HandleGroupLine(IList<Property?> properties, ref int position, SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, List<ILineData> result)
        {
            string[] columns = new string[properties.Count];
            for (int i = 0; i < properties.Count; i++)
            {
                columns[i] = string.Empty;
            }

            if (properties.Contains(Property.Identifier))
            {
                columns[properties.IndexOf(Property.Identifier)] = !current.Value.a.visible ? string.Empty : current.Value.a.ToString();
            }
            // Depth 0 with one parent-line flag for whether another group follows; Size above 1
            // tells the row whether its children are shown.
            ILineData iLine = new LineData(columns, null, current.Size > 1, true, new bool[] { current.HasSuccessor }, current.HasPredecessor, current.HasSuccessor, 0);
            result.Add(iLine);
            position++;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.DisconnectInternal();
        }

        #endregion
        #region ITableModel Members


        /// <summary>
        /// Identifier is sorting group 0 and every other column is group 1, so the two groups get
        /// different sort models.
        /// </summary>
        public int GetSortingGroup(int id)
        {
            Property p = (Property)id;
            if (p == Property.Identifier)
            {
                return 0;
            }
            return 1;
        }

        public SortOrderModel GetSortOrderMode(int sortingGroup)
        {
            // The identifier column alternates only between ascending and descending and has no
            // unsorted state.
            if (sortingGroup == 0)
            {
                return SortOrderModel.TwoState;
            }
            return SortOrderModel.ThreeState;
        }

        public void Connect()
        {
            lock (service.SyncRoot)
            {
                ConnectInternal();
            }
        }

        public void Disconnect()
        {
            lock (service.SyncRoot)
            {
                DisconnectInternal();
            }
        }

        public object SyncRoot
        {
            get { return this.service.SyncRoot; }
        }

        /// <summary>
        /// Applies the given column with the current direction flag to every group's inner list.
        /// </summary>
        void SetSorting(Property? p)
        {
            this.service.Indexee = p;
            IComparer<int> comparer = this.service.GetCurrentComparer(hasInverseComparer);
            foreach (Pair<GroupValue, IIndexedSorted<int>> it in this.currentIDs.All)
            {
                it.b.Resort(comparer, this.sorter);
            }
        }

        public void IncrementSorting(int property)
        {
            lock (service.SyncRoot)
            {
                Property p = (Property)property;
                if (p == Property.Identifier)
                {
                    // Unlike SortBy, this toggles unconditionally, flipping the group order on
                    // every call.
                    this.hasIdentifierInverseComparer = !this.hasIdentifierInverseComparer;
                    this.currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)this.currentIDs.Comparer).Inverse, this.sorter);
                }
                else
                {
                    Property? currentProp = this.service.Indexee;
                    // CalcSorting updates both the column and the direction flag by ref; the
                    // result is then applied through SetSorting.
                    KernelHelper.CalcSorting(p, ref currentProp, ref this.hasInverseComparer);
                    SetSorting(currentProp);
                }
            }
        }

        public SortOrder QuerySortOrder(int property)
        {
            Property p;

            lock (service.SyncRoot)
            {
                p = (Property)property;
                if (p == Property.Identifier)
                {
                    // The identifier column never reports None, in line with its two-state model.
                    return this.hasIdentifierInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }

                Property? currentProp = this.service.Indexee;
                // A non-identifier column reports a direction only while it is the service's
                // current sort column.
                if ((currentProp != null) && (p == this.service.Indexee.Value))
                {
                    return this.hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }

                return SortOrder.None;
            }
        }

        #endregion


    }
}
