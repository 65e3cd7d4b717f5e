/*
 * Presents datagrams from a data service as a two-level tree, with one group line per FLX_PDU
 * identifier and the buffer indices of matching datagrams as its child lines. Groups live in an
 * order-statistic tree whose element sizes count the rows each group currently shows, so a flat
 * row position (totalPosition) maps to a group and an offset inside it, with offset 0 being the
 * group line. Expand, Collapse and GetLineData all resolve positions this way, and Expand and
 * Collapse hold the service's SyncRoot while they change sizes. Sorting by identifier reorders the
 * groups, while sorting by any other property reorders the children inside every group using the
 * service's comparer. The view subscribes to the service's buffer events on construction, and
 * Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.NewTableModel;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using VirtualTreeListViewInterfaces;
// ReSharper disable once CheckNamespace
namespace torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated
{
    #region FLX_PDUHierarchicalByIDView
    public partial class FLX_PDUHierarchicalByIDView<DecoderType>
        : IKernel, ITableModel, ITableModelManipulation, IListSortable, IDisposable
        where DecoderType : IFLX_PDUDatagramDecoder
    {
        #region Inner classes
        // Class used as first part of variant view key
        struct GroupValue : IComparable<GroupValue>, IComparable
        {
            /// <summary>
            /// Orders the group; visible only decides whether the group line prints the identifier,
            /// and it enters the hash code.
            /// </summary>
            public FLX_PDU_Identifier identifier;
            public bool visible;

            public GroupValue(FLX_PDU_Identifier identifier, bool visible)
            {
                this.identifier = identifier;
                this.visible = visible;
            }

            /// <summary>
            /// With visible false, the group line shows an empty identifier cell.
            /// </summary>
            public GroupValue(FLX_PDU_Identifier identifier)
            {
                this.identifier = identifier;
                this.visible = false;
            }

            #region IComparable<GroupValue> Members

            /// <summary>
            /// Ignores visible, so two values with equal identifiers but different flags sort as
            /// equal.
            /// </summary>
            public int CompareTo(GroupValue other)
            {
                return identifier.CompareTo(other.identifier);
            }

            /// <summary>
            /// Casts obj, so null or a non-GroupValue argument throws instead of returning a
            /// result.
            /// </summary>
            public int CompareTo(object obj)
            {
                return identifier.CompareTo(((GroupValue)obj).identifier);
            }

            public override string ToString()
            {
                return identifier.ToString();
            }


            /// <summary>
            /// Adds the hashes of both fields, unlike CompareTo, which looks at the identifier
            /// alone.
            /// </summary>
            public override int GetHashCode()
            {
                return visible.GetHashCode() + identifier.GetHashCode();
            }
            #endregion
        }
        #endregion Inner classes

        #region Fields
        /// <summary>
        /// Supplies the comparers, the Indexee sort property and the SyncRoot that every locking
        /// member uses.
        /// </summary>
        private IDataService<FLX_PDUDatagram, DecoderType> service;

        /// <summary>
        /// Taken again from the service each time the handlers are connected.
        /// </summary>
        private FLX_PDUDatagram[] directAccess;

        /// <summary>
        /// Passed to every Resort call, for the group tree and for the child sets alike.
        /// </summary>
        private ISorter sorter = new DownCastSorter();
        private DecoderType decoder;

        #endregion Fields

        #region Properties
        /// <summary>
        /// One entry per group: a orders the groups and b holds the group's child indices. Collapse
        /// sets an entry's size to 1 and Expand sets it to b.OverallSize + 1, so the OverallSize of
        /// this tree is the number of visible rows.
        /// </summary>
        private IIndexedSorted<Pair<GroupValue, IIndexedSorted<int>>> currentIDs;

        /// <summary>
        /// Sets the direction of the child sort for the property in service.Indexee; true means
        /// descending.
        /// </summary>
        bool hasInverseComparer;
        /// <summary>
        /// Sets the direction of the group order; it starts false, which QuerySortOrder reports as
        /// ascending.
        /// </summary>
        bool hasIdentifierInverseComparer;
        #endregion Properties

        #region Constructor
        /// <summary>
        /// The group tree starts empty, and inverseComparer only seeds hasInverseComparer.
        /// </summary>
        public FLX_PDUHierarchicalByIDView(IDataService<FLX_PDUDatagram, DecoderType> index, bool inverseComparer)
        {
            this.hasInverseComparer = inverseComparer;
            this.service = index;
            this.directAccess = index.DirectAccess;
            this.currentIDs = new OrderStatisticTree<Pair<GroupValue, IIndexedSorted<int>>>(new PairComparer<GroupValue, IIndexedSorted<int>>());
            this.decoder = index.Decoder;
            // Subscribes here, so a new view is already connected to the buffer events.
            ConnectInternal();
        }

        public bool HasInverseComparer
        {
            get { return this.hasInverseComparer; }
        }
        #endregion
        #region IController Members

        private void ConnectInternal()
        {
            // Re-reading directAccess on each connect keeps it pointing at the service's current
            // array.
            directAccess = service.DirectAccess;

            service.BufferIndexedValueEventSupport.ElementAdded += ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced += ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing += ElementReplacing;
        }

        private void DisconnectInternal()
        {
            service.BufferIndexedValueEventSupport.ElementAdded -= ElementAdded;
            service.BufferIndexedValueEventSupport.ElementReplaced -= ElementReplaced;
            service.BufferIndexedValueEventSupport.ElementReplacing -= ElementReplacing;
        }

        /// <summary>
        /// A replaced element goes through the same path as a newly added one.
        /// </summary>
        private void ElementReplaced(object sender, int index)
        {
            ElementAdded(sender, index);
        }

        public void Expand(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                int position;
                // position is the offset inside the selected group: 0 is the group line, and n > 0
                // is child row n-1.
                SizedValue<Pair<GroupValue, IIndexedSorted<int>>> value = currentIDs.SelectElement(totalPosition, out position);
                if (position == 0)
                {
                    // Makes every current row of b visible; for example, 3 child rows give a size
                    // of 4.
                    value.Size = value.Value.b.OverallSize + 1;
                }
                else
                {
                    int oldSize = value.Value.b.OverallSize;
                    // Expands a child row, then grows the group by the rows b gained; a size of 4
                    // becomes 6 if b goes from 3 to 5.
                    KernelHelper.Expand(service, value.Value.b, position - 1);
                    int newSize = value.Value.b.OverallSize;
                    value.Size = value.Size + (newSize - oldSize);
                }
            }
        }

        public void Collapse(int totalPosition)
        {
            lock (service.SyncRoot)
            {
                int position;
                SizedValue<Pair<GroupValue, IIndexedSorted<int>>> value = currentIDs.SelectElement(totalPosition, out position);
                if (position == 0)
                {
                    // Only the group line stays visible; b itself is untouched, so its inner
                    // expansion state is kept for the next Expand.
                    value.Size = 1;
                }
                else
                {
                    int oldSize = value.Value.b.OverallSize;
                    KernelHelper.Collapse(value.Value.b, position - 1);
                    int newSize = value.Value.b.OverallSize;
                    // Shrinks the group by the rows b lost; a size of 6 with b going from 5 to 3
                    // becomes 4.
                    value.Size = value.Size - (oldSize - newSize);
                }
            }
        }

        public Int32 Count
        {
            get
            {
                lock (service.SyncRoot)
                {
                    // Gives the visible row count across all groups.
                    return currentIDs.OverallSize;
                }
            }
        }

        private void SortBy(Property property, SortOrder order)
        {
            lock (service.SyncRoot)
            {
                // Identifier sorting has the two states of group 0 (None counts as ascending): the
                // group order and its flag flip together when the requested order differs.
                if (property == Property.Identifier)
                {
                    if ((order == SortOrder.Descending) != hasIdentifierInverseComparer)
                    {
                        hasIdentifierInverseComparer = !hasIdentifierInverseComparer;
                        currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)currentIDs.Comparer).Inverse, sorter);
                    }
                }
                else
                {
                    IComparer<int> newComparer;
                    // With None, child sorting is switched off (Indexee null, non-inverse
                    // comparer); otherwise children sort by the property, descending only for
                    // Descending.
                    if (order == SortOrder.None)
                    {
                        service.Indexee = null;
                        newComparer = service.GetCurrentComparer(false);
                        hasInverseComparer = false;
                    }
                    else
                    {
                        service.Indexee = property;
                        newComparer = service.GetCurrentComparer(order != SortOrder.Ascending);
                        hasInverseComparer = order != SortOrder.Ascending;
                    }
                    // Every group's children are resorted with the same comparer.
                    foreach (Pair<GroupValue, IIndexedSorted<int>> pair in currentIDs.All)
                    {
                        pair.b.Resort(newComparer, sorter);
                    }
                }
            }
        }

        /// <summary>
        /// The column number is cast directly to Property, so column ids must match Property
        /// values.
        /// </summary>
        public void SortBy(int column, SortOrder order)
        {
            SortBy((Property)column, order);
        }

        /// <summary>
        /// Converts each column id to Property? and delegates.
        /// </summary>
        public List<ILineData> GetLineData(Int32 fromTotalPosition, Int32 toTotalPosition, IList<Int32> properties)
        {
            IList<Property?> operationProps = new List<Property?>(properties.Count);
            Int32 index;
            for (index = 0; index < properties.Count; index++)
            {
                operationProps.Add((Property?)properties[index]);
            }
            return GetLineData(fromTotalPosition, toTotalPosition, operationProps);
        }


        public List<ILineData> GetLineData(Int32 fromTotalPosition, Int32 toTotalPosition, IList<Property?> properties)
        {
            List<ILineData> result = new List<ILineData>();

            IList<Property?> list = new List<Property?>(properties);
            // Child rows receive null in place of the first Property.Identifier, and the list
            // keeps its length, so column positions stay aligned.
            if (list.Contains(Property.Identifier))
            {
                list[list.IndexOf(Property.Identifier)] = null;
            }

            int position;
            // position is the offset of fromTotalPosition inside the first returned group, as in
            // Expand.
            IEnumerable<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> query = currentIDs.SelectSucceedingElements(fromTotalPosition, out position);
            IIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> it = new EnumeratorIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>>(query.GetEnumerator());

            int totalPosition = fromTotalPosition;

            // If no group lies at or after fromTotalPosition, the result is an empty list.
            if (it.HasNext)
            {
                SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current = it.Next;
                // The range starts inside a group's children, so that group's line is skipped and
                // its children start at position - 1.
                if (position > 0)
                {
                    int subPosition = position - 1;
                    HandleMainLines(list, it, subPosition, ref totalPosition, toTotalPosition, current, result);
                }
                else
                {
                    HandleGroupLine(properties, ref totalPosition, current, result);
                    // A size above 1 means the group is expanded, so its child rows follow its
                    // line.
                    if (current.Size > 1)
                    {
                        HandleMainLines(list, it, 0, ref totalPosition, toTotalPosition, current, result);
                    }
                }
                // Each pass adds a group line and its child lines up to toTotalPosition.
                while (totalPosition <= toTotalPosition && it.HasNext)
                {
                    // Because the condition uses <=, a group line that lands exactly on
                    // toTotalPosition is still included.
                    current = it.Next;
                    HandleGroupLine(properties, ref totalPosition, current, result);
                    if (current.Size > 1)
                    {
                        HandleMainLines(list, it, 0, ref totalPosition, toTotalPosition, current, result);
                    }
                }
            }
            return result;
        }

        private void HandleMainLines(IList<Property?> subProperties, IIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> it, int position, ref int totalPosition, int maxTotalPosition, SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, List<ILineData> result)
        {
            // Asks for child rows from position up to the one that lands on maxTotalPosition; for
            // example, position 2, totalPosition 10 and max 14 ask for rows 2 to 6. Level 1 marks
            // them as children, and the count returned advances totalPosition.
            List<ILineData> subLines = KernelHelper.GetLineData(current.Value.b, service, position, position + maxTotalPosition - totalPosition, subProperties, 1, service.ServiceProvider);
            totalPosition += subLines.Count;
            foreach (ILineData line in subLines)
            {
                // Each line returned by KernelHelper has to be a LineData for this cast and for
                // the ParentLines assignment.
                LineData lineData = (LineData)line;
                // Puts the outer level's flag first (whether a later group follows this one),
                // ahead of the child's own parent flags.
                List<bool> parentLines = new List<bool> { it.HasNext };
                parentLines.AddRange(line.ParentLines);
                lineData.ParentLines = parentLines.ToArray();
                result.Add(lineData);
            }
        }

        private void HandleGroupLine(IList<Property?> properties, ref int position, SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, List<ILineData> result)
        {
            // Every column starts empty; only the Identifier column can be filled.
            string[] data = new string[properties.Count];
            int index;
            for (index = 0; index < properties.Count; index++)
            {
                data[index] = string.Empty;
            }
            if (properties.Contains(Property.Identifier))
            {
                // A group whose visible flag is false shows an empty identifier cell.
                data[properties.IndexOf(Property.Identifier)] = current.Value.a.visible ? current.Value.a.ToString() : string.Empty;
            }
            // The third argument is true only for an expanded group; the parent flag and the
            // successor flag both say whether another group follows, and level 0 marks a top-level
            // line.
            ILineData line = new LineData(
                data,
                null,
                current.Size > 1,
                true,
                new[] { current.HasSuccessor },
                current.HasPredecessor,
                current.HasSuccessor,
                0);
            result.Add(line);
            // Counts the group line toward the caller's running position.
            position++;
        }

        public void Dispose()
        {
            // Unsubscribes without taking SyncRoot, unlike Disconnect.
            DisconnectInternal();
        }

        /// <summary>
        /// Identifier has its own sorting group (0); every other property falls into group 1.
        /// </summary>
        public Int32 GetSortingGroup(int id)
        {
            Property p = (Property)id;
            switch (p)
            {
                case Property.Identifier:
                    return 0;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Group 0 toggles only between ascending and descending; the other groups also allow None.
        /// </summary>
        public SortOrderModel GetSortOrderMode(int sortingGroup)
        {
            switch (sortingGroup)
            {
                case 0:
                    return SortOrderModel.TwoState;
                default:
                    return SortOrderModel.ThreeState;
            }
        }

        /// <summary>
        /// Each call adds the three handlers again, and the constructor has already added them
        /// once.
        /// </summary>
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
            get { return service.SyncRoot; }
        }

        #endregion

        #region IDataStructureController implementation

        /// <summary>
        /// Called from IncrementSorting under SyncRoot and takes no lock itself; the direction
        /// comes from the current hasInverseComparer.
        /// </summary>
        private void SetSorting(Property? p)
        {

            service.Indexee = p;

            IComparer<int> newComparer = service.GetCurrentComparer(hasInverseComparer);
            foreach (Pair<GroupValue, IIndexedSorted<int>> pair in currentIDs.All)
            {
                pair.b.Resort(newComparer, sorter);
            }
        }

        public void IncrementSorting(int property)
        {
            lock (service.SyncRoot)
            {
                Property p = (Property)property;
                if (p == Property.Identifier)
                {
                    // Toggles unconditionally, so repeated requests alternate between ascending
                    // and descending.
                    hasIdentifierInverseComparer = !hasIdentifierInverseComparer;
                    currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)currentIDs.Comparer).Inverse, sorter);
                }
                else
                {

                    Property? lastProperty = service.Indexee;
                    // CalcSorting can change both the sort property and the direction flag through
                    // ref before SetSorting applies them.
                    KernelHelper.CalcSorting(p, ref lastProperty, ref hasInverseComparer);
                    SetSorting(lastProperty);

                }
            }
        }

        public SortOrder QuerySortOrder(int property)
        {
            lock (service.SyncRoot)
            {
                Property p = (Property)property;
                if (p == Property.Identifier)
                {
                    // Identifier never reports None.
                    return hasIdentifierInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }
                Property? lastProperty = service.Indexee;
                // Only the property currently set as Indexee reports a direction; all others fall
                // through to None.
                if (lastProperty != null && p == service.Indexee)
                {
                    return hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }
            }
            return SortOrder.None;
        }

        #endregion
    }
    #endregion FLX_PDUHierarchicalByIDView
}
