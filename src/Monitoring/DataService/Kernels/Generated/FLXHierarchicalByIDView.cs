/*
 * Presents FLX datagrams as a two-level tree for a table view: one group line per identifier, with
 * the buffer positions of that identifier's messages underneath. The outer order-statistic tree
 * holds pairs of a GroupValue and a per-group tree of positions. Each pair carries a size equal to
 * the rows it currently covers: 1 when collapsed, and 1 plus the inner tree's size when expanded.
 * Row numbers from the view are split into a group and an offset inside it, with offset 0 meaning
 * the group line itself. Groups are ordered only by identifier, in either direction, while every
 * other column sorts the messages inside each group through a comparer from the data service.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.NewTableModel;
using System.Linq;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;

namespace torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated {

    public partial class FLXHierarchicalByIDView<DecoderType> : IKernel where DecoderType : IFLXDatagramDecoder {

        /// <summary>
        /// Key of a group. Comparison looks only at the identifier, so visible has no effect on
        /// ordering; visible decides whether the group line shows the identifier text.
        /// </summary>
        private struct GroupValue : IComparable<GroupValue>, IComparable {            

            public FLX_Identifier identifier;
            public bool visible;

            public GroupValue(FLX_Identifier identifier, bool visible) {
                this.identifier = identifier; 
                this.visible = visible;
            }

            public GroupValue(FLX_Identifier identifier) {
                this.identifier = identifier;
                this.visible = false;
            }

            public int CompareTo(GroupValue other) {
                return identifier.CompareTo(other.identifier);
            }

            public int CompareTo(object obj) {
                return identifier.CompareTo(((GroupValue)obj).identifier);
            }

            public override string ToString() {
                return identifier.ToString();
            }

            public override int GetHashCode() {
                return visible.GetHashCode()+identifier.GetHashCode();
            }

        }
        

        private IDataService<FLXDatagram, DecoderType> service;
        /// <summary>
        /// Taken from the service at construction and taken again on each connect.
        /// </summary>
        private FLXDatagram[] directAccess;
        private DecoderType decoder;
        private IIndexedSorted<
            Pair<GroupValue, IIndexedSorted<int>>
        > currentIDs;

        private ISorter sorter = new DownCastSorter();

        private bool hasInverseComparer;
        /// <summary>
        /// Direction of the group order by identifier, kept apart from hasInverseComparer, which
        /// applies to the messages inside groups; false reads as ascending in QuerySortOrder.
        /// </summary>
        private bool hasIdentifierInverseComparer;        

        public FLXHierarchicalByIDView(IDataService<FLXDatagram, DecoderType> index, bool inverseComparer) {
            hasInverseComparer = inverseComparer;

            service = index;
            
            directAccess = index.DirectAccess;

            currentIDs = new OrderStatisticTree<Pair<GroupValue, IIndexedSorted<int>>>(new PairComparer<GroupValue, IIndexedSorted<int>>());
            decoder = index.Decoder;
            ConnectInternal();
        }

        public bool HasInverseComparer {
            get { return hasInverseComparer; }
        }

        private void ConnectInternal() {
            directAccess = service.DirectAccess;
            service.BufferIndexedValueEventSupport.ElementAdded += new IndexValueEventHandler(ElementAdded);
            service.BufferIndexedValueEventSupport.ElementReplaced += new IndexValueEventHandler(ElementReplaced);
            service.BufferIndexedValueEventSupport.ElementReplacing += new IndexValueEventHandler(ElementReplacing);
        }

        private void DisconnectInternal() {
            service.BufferIndexedValueEventSupport.ElementAdded -= new IndexValueEventHandler(ElementAdded);
            service.BufferIndexedValueEventSupport.ElementReplaced -= new IndexValueEventHandler(ElementReplaced);
            service.BufferIndexedValueEventSupport.ElementReplacing -= new IndexValueEventHandler(ElementReplacing);
        }      
        
        /// <summary>
        /// A replaced entry is handled the same way as a newly added one.
        /// </summary>
        private void ElementReplaced(object sender, int index) {           
            ElementAdded(sender, index);
        }  
        

        public void Expand(int totalPosition) {
            lock (service.SyncRoot) {
                int residualIndex;
                // Returns the group whose rows contain totalPosition, and the offset of
                // totalPosition inside that group.
                var pair = currentIDs.SelectElement(totalPosition, out residualIndex);
                if (residualIndex == 0) {
                    // Expanding the group line shows all its message rows, so a group with 3
                    // messages goes from size 1 to 4.
                    pair.Size = 1 + pair.Value.b.OverallSize;
                }
                else {
                    int prevSize = pair.Value.b.OverallSize;
                    // Offset minus one skips the group line, and the group's size then grows by
                    // however many rows the inner expand added.
                    KernelHelper.Expand(service, pair.Value.b, residualIndex - 1);                    
                    int newSize = pair.Value.b.OverallSize;
                    pair.Size += (newSize-prevSize);
                }               
            }
        }

        public void Collapse(int totalPosition) {
            lock (service.SyncRoot) {
                int residualIndex;
                var pair = currentIDs.SelectElement(totalPosition, out residualIndex);
                if (residualIndex == 0) {
                    // Collapsing the group line hides every message row, leaving only the group
                    // line.
                    pair.Size = 1;
                }
                else {
                    int prevSize = pair.Value.b.OverallSize;
                    // The inner tree reports how many rows the collapse removed, and the group's
                    // size shrinks by that amount so the outer sizes stay in step.
                    KernelHelper.Collapse(pair.Value.b, residualIndex - 1);
                    int newSize = pair.Value.b.OverallSize;
                    pair.Size -= (prevSize - newSize);
                }
            }
        }

        public int Count {
            get {
                lock (service.SyncRoot) {
                    // Sum of all group sizes, which is the number of rows currently shown.
                    return currentIDs.OverallSize;
                }
            }
        }

        /// <summary>
        /// Identifier sorting only reorders groups and has only two states, so the group order is
        /// flipped only when the requested order differs. Any other column resorts the messages
        /// inside every group with a comparer from the service.
        /// </summary>
        private void SortBy(Property property, SortOrder order) {
            lock (service.SyncRoot) {                
                if (property == Property.Identifier) {
                    // resort groups, with their flag, when the requested order differs (None
                    // counts as ascending)
                    if ((order == SortOrder.Descending) != hasIdentifierInverseComparer) {
                        hasIdentifierInverseComparer = !hasIdentifierInverseComparer;
                        currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)currentIDs.Comparer).Inverse, sorter);
                    }
                   
                }
                else {

                    // None clears the service's sort property and falls back to its non-inverted
                    // comparer; the chosen comparer then resorts the message tree of every group,
                    // leaving the group order unchanged.
                    IComparer<int> comparer;
                    if (order == SortOrder.None) {
                        service.Indexee = null;
                        comparer = service.GetCurrentComparer(false);
                        hasInverseComparer = false;
                    }
                    else {
                        service.Indexee = property;
                        comparer = service.GetCurrentComparer(order != SortOrder.Ascending);
                        hasInverseComparer = order != SortOrder.Ascending;
                    }
                                        
                    foreach (var pair in currentIDs.All) {
                        pair.b.Resort(comparer, sorter);
                    }
                }
            }
        }
        
        public void SortBy(int column, SortOrder order) {
            SortBy((Property)column, order);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties) {
            IList<Property?> _properties = new List<Property?>(properties.Count);
            for (int i = 0; i < properties.Count; ++i) {
                _properties.Add((Property)properties[i]);
            }
            return GetLineData(fromTotalPosition, toTotalPosition, _properties);
        }

        public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties) {
            var result = new List<ILineData>();

            var subProperties = new List<Property?>(properties);
            // Message lines get null in the identifier column (first occurrence only), since the
            // identifier is shown on the group line.
            if (subProperties.Contains(Property.Identifier)) {
                subProperties[subProperties.IndexOf(Property.Identifier)] = null;
            }
            int residualIndex;
            // Yields the group holding fromTotalPosition and all later groups, with residualIndex
            // as the offset inside the first one.
            var subIts = currentIDs.SelectSucceedingElements(fromTotalPosition, out residualIndex);
            
            var it = new EnumeratorIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>>(subIts.GetEnumerator());
            int totalPosition = fromTotalPosition;

            if (it.HasNext) {
                var current = it.Next;
                // A start inside a group's message rows skips its group line and begins with
                // message residualIndex - 1.
                if (residualIndex > 0) {
                    int pos = residualIndex - 1;
                    HandleMainLines(subProperties, it, pos, ref totalPosition, toTotalPosition, current, result);
                }
                else {

                    // A start on a group line emits that line, and its messages follow only when
                    // the group is expanded, meaning Size is above 1.
                    HandleGroupLine(properties, ref totalPosition, current, result);
                    if (current.Size > 1) {
                        HandleMainLines(subProperties, it, 0, ref totalPosition, toTotalPosition, current, result);
                    }

                }

                // Each pass emits a group line and its message lines up to toTotalPosition.
                while (totalPosition <= toTotalPosition && it.HasNext) {
                    current = it.Next;
                    
                    // The group line is emitted without its own bound check and relies on the loop
                    // condition having just compared totalPosition with toTotalPosition.
                    HandleGroupLine(properties, ref totalPosition, current, result);
                    if (current.Size > 1) {
                        HandleMainLines(subProperties, it, 0, ref totalPosition, toTotalPosition, current, result);
                    }
                }                
            }
            return result;
        }

        private void HandleMainLines(IList<Property?> subProperties, 
            IIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> it, 
            int position,
            ref int totalPosition,
            int maxTotalPosition, 
            SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, 
            List<ILineData> result
            ) {
            // Asks for inner rows from position through position + (maxTotalPosition -
            // totalPosition), which are exactly the rows still needed: with totalPosition 10,
            // maxTotalPosition 14 and position 0 it requests rows 0 to 4, five lines.
            var data = KernelHelper.GetLineData(current.Value.b, service, position, position + maxTotalPosition - totalPosition, subProperties, 1, service.ServiceProvider);
            // Advances by the lines actually returned, which can be fewer near the end of a group.
            totalPosition += data.Count;
            foreach (LineData line in data) {
                List<bool> prev = new List<bool>(); 
                // Prepends whether another group follows, so each message line's parent flags
                // start at the group level, matching the single HasSuccessor flag a group line
                // gets.
                prev.Add(it.HasNext);
                prev.AddRange(line.ParentLines);
                line.ParentLines = prev.ToArray();
                result.Add(line);
            }
        }

        private void HandleGroupLine(IList<Property?> properties, ref int position, SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, List<ILineData> result) {            
            var columns = new string[properties.Count];

            for (int i = 0; i < properties.Count; ++i) {
                // Every column other than the identifier stays empty on a group line.
                columns[i] = "";
            }

            if (properties.Contains(Property.Identifier)) 
                columns[properties.IndexOf(Property.Identifier)] = current.Value.a.visible ? current.Value.a.ToString() : "";

            // Passes whether the group currently shows message rows below it (Size > 1).
            var line = new LineData(columns, null, current.Size > 1, true, new bool[] { current.HasSuccessor }, current.HasPredecessor, current.HasSuccessor, 0);
            result.Add(line);
            // A group line always takes exactly one row.
            ++position;
        }

        public void Dispose() {
            DisconnectInternal();
        }

        public int GetSortingGroup(int id) {
            var p = (Property)id;
            // Identifier sorting forms its own group 0, which has two states; every other column
            // shares group 1, with three states including None.
            if (p == Property.Identifier) return 0;            
            return 1;
        }

        public SortOrderModel GetSortOrderMode(int sortingGroup) {            
            if (sortingGroup == 0) {
                return SortOrderModel.TwoState;
            }
            return SortOrderModel.ThreeState;            
        }

        public void Connect() {
            lock (service.SyncRoot) {
                // The constructor already subscribes once, and each call adds another subscription
                // of every handler, so it belongs after a Disconnect.
                ConnectInternal();
            }
        }

        public void Disconnect() {
            lock (service.SyncRoot) {
                DisconnectInternal();
            }
        }
        
        public object SyncRoot { get { return service.SyncRoot; }}

        /// <summary>
        /// Sets the service's sort property before asking for the comparer, since the comparer is
        /// built for that property.
        /// </summary>
        private void SetSorting(Property? p) {            
            service.Indexee = p;           
            var comparer = service.GetCurrentComparer(hasInverseComparer);

            // Only the inner message trees are resorted; the outer group order stays as it is.
            foreach (var pair in currentIDs.All) {
                pair.b.Resort(comparer, sorter);
            }
        }
        
        public void IncrementSorting(int property) {
            lock (service.SyncRoot) {
                var p = (Property)property;
                if (p == Property.Identifier) {
                    // Toggling the flag and inverting the outer comparer together keeps
                    // QuerySortOrder in step with the group order, so identifier sorting never
                    // passes through None.
                    hasIdentifierInverseComparer = !hasIdentifierInverseComparer;
                    currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)currentIDs.Comparer).Inverse, sorter);
                    return;
                }

                Property? index = service.Indexee;
                // Computes the next message sort property and direction from the clicked column,
                // updating index and hasInverseComparer in place.
                KernelHelper.CalcSorting(p, ref index, ref hasInverseComparer);                
                SetSorting(index);
            }
        }

        public SortOrder QuerySortOrder(int property) {
            lock (service.SyncRoot) {
                var p = (Property)property;
                // The identifier column always reports a direction, never None.
                if (p == Property.Identifier) {
                    return hasIdentifierInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                }

                if (service.Indexee != null && p == service.Indexee)
                    return hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
                else return SortOrder.None;
            }
        }
    }
}
