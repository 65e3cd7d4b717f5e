/*
 * Shows LIN datagrams as a two-level tree: one group row per LIN identifier, with that
 * identifier's datagram indices as child rows. Groups are kept in an order-statistic tree of
 * (GroupValue, sorted index set) pairs. Each node's Size counts its group row plus its visible
 * child rows, so a flat row position maps to a group and an offset within it. Groups are ordered
 * by identifier, while child rows follow the service comparer for the chosen column. Expand,
 * Collapse, Count and the sorting members lock the service's SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.BusMonitoringControl.Data;

#pragma warning disable 1591

namespace torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated
{
	/// <typeparam name="DecoderType">Type of the decoder</typeparam>
	public partial class LINHierarchicalByIDView<DecoderType> : torneTec.BusNavigator.MonitoringControl.IKernel, torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.ITableModel, VirtualTreeListViewInterfaces.ITableModelManipulation, VirtualTreeListViewInterfaces.IListSortable, IDisposable
		where DecoderType : ILINDatagramDecoder
	{

	/// <summary>
	/// Group key: ordering uses only the identifier, while visible decides whether the group row
	/// prints the identifier.
	/// </summary>
	private struct GroupValue : IComparable<GroupValue>, IComparable
	{
		public LIN_Identifier identifier;
		public bool visible;
		public GroupValue(LIN_Identifier identifier, bool visible)
		{
			this.identifier = identifier;
			this.visible = visible;
		}
		public GroupValue(LIN_Identifier identifier)
		{
			this.identifier = identifier;
			this.visible = false;
		}

		public int CompareTo(GroupValue other)
		{
			return identifier.CompareTo(other.identifier);
		}

		public int CompareTo(object obj)
		{
			return identifier.CompareTo(((GroupValue)obj).identifier);
		}

		public override string ToString()
		{
			return this.identifier.ToString();
		}

		/// <summary>
		/// The hash mixes in visible, although CompareTo ignores it.
		/// </summary>
		public override int GetHashCode()
		{
			return visible.GetHashCode() + identifier.GetHashCode();
		}
	}
		

		/// <summary>
		/// Provides access to the concatenated data service
		/// </summary>
		private IDataService<LINDatagram, DecoderType> service;

		/// <summary>
		/// Provides direct access to the services data.
		/// </summary>
		private LINDatagram[] directAccess;

		private DecoderType decoder;

		/// <summary>
		/// The sum of all node Sizes (OverallSize) is the number of rows the view currently shows.
		/// </summary>
		private IIndexedSorted<Pair<GroupValue, IIndexedSorted<int>>> currentIDs;

		/// <summary>
		/// Direction of the child-row comparer; used by SetSorting and reported by QuerySortOrder
		/// for the indexed column.
		/// </summary>
		private bool hasInverseComparer;
		/// <summary>
		/// Direction of the group order. It starts false, which QuerySortOrder reports as
		/// Ascending.
		/// </summary>
		private bool hasIdentifierInverseComparer;

		private ISorter sorter = new DownCastSorter();

		public LINHierarchicalByIDView(IDataService<LINDatagram, DecoderType> index, bool inverseComparer)
		{
			// Only records the initial direction; no resort happens here.
			this.hasInverseComparer = inverseComparer;
			this.service = index;
			this.directAccess = index.DirectAccess;
			currentIDs = new OrderStatisticTree<Pair<GroupValue, IIndexedSorted<int>>>(new PairComparer<GroupValue, IIndexedSorted<int>>());
			this.decoder = index.Decoder;
			// Subscribes to the service's element events, so the tree follows the buffer from
			// construction on.
			this.ConnectInternal();
		}


		public bool HasInverseComparer
		{
			get
			{
				return this.hasInverseComparer;
			}
		}

		private void ConnectInternal()
		{
			// Refreshes the cached array so a reconnect sees the service's current buffer.
			this.directAccess = service.DirectAccess;
			service.BufferIndexedValueEventSupport.ElementAdded += this.ElementAdded;
			service.BufferIndexedValueEventSupport.ElementReplaced += this.ElementReplaced;
			service.BufferIndexedValueEventSupport.ElementReplacing += this.ElementReplacing;
		}

		private void DisconnectInternal()
		{
			service.BufferIndexedValueEventSupport.ElementAdded -= this.ElementAdded;
			service.BufferIndexedValueEventSupport.ElementReplaced -= this.ElementReplaced;
			service.BufferIndexedValueEventSupport.ElementReplacing -= this.ElementReplacing;
		}

		private void ElementReplaced(object sender, int index)
		{
			// A replaced element goes through the same insertion path as a new one.
			this.ElementAdded(sender, index);
		}

		public void Expand(int totalPosition)
		{
			lock (service.SyncRoot)
			{
				int position;
				// position is the offset inside the selected group: 0 is the group row itself, and
				// n is child row n-1.
				SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current = currentIDs.SelectElement(totalPosition, out position);
				if (position == 0)
				{
					// Expanding the group row shows all of its child rows. For example, a
					// collapsed group with 3 visible child rows grows from Size 1 to 4.
					current.Size = 1 + current.Value.b.OverallSize;
				}
				else
				{					
					int oldSize = current.Value.b.OverallSize;
					KernelHelper.Expand(this.service, current.Value.b, position - 1);
					int newSize = current.Value.b.OverallSize;

					// Only the change in the child set's row count is added. For example,
					// OverallSize going from 3 to 5 raises Size from 4 to 6.
					current.Size += (newSize - oldSize);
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
					// Collapsing at the group row hides every child row, leaving just the group
					// row.
					current.Size = 1;
				}
				else
				{

					int oldSize = current.Value.b.OverallSize;
					KernelHelper.Collapse(current.Value.b, position - 1);
					int newSize = current.Value.b.OverallSize;

					// Shrinks the group by as many rows as the child collapse removed, keeping
					// Size equal to 1 plus the visible child rows.
					current.Size -= (oldSize - newSize);
				}
			}
		}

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

	
		private void SortBy(Property property, torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder order)
		{
			lock (service.SyncRoot)
			{
				if (property == Property.Identifier)
				{
					// The group order and hasIdentifierInverseComparer flip together when the
					// requested order differs from the one shown; None counts as ascending.
					if ((order == torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder.Descending) != hasIdentifierInverseComparer)
					{
						hasIdentifierInverseComparer = !hasIdentifierInverseComparer;
						currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)currentIDs.Comparer).Inverse, sorter);
					}
				}
				else
				{
					IComparer<int> comparer;
					if (order == BusNavigatorVirtualTreeListView.DataModel.SortOrder.None)
					{
						// With no sort column, the indexee is cleared and the non-inverted
						// comparer is used, so child rows fall back to the service's default
						// order.
						service.Indexee = null;
						comparer = service.GetCurrentComparer(false);
						this.hasInverseComparer = false;
					}
					else
					{
						service.Indexee = property;
						comparer = service.GetCurrentComparer(order == BusNavigatorVirtualTreeListView.DataModel.SortOrder.Descending);
						this.hasInverseComparer = order == BusNavigatorVirtualTreeListView.DataModel.SortOrder.Descending;
					}
						
					// Only the child sets are resorted; the group order is left as it is.
					foreach (var current in this.currentIDs.All)
					{
						current.b.Resort(comparer, sorter);
					}
				}
			}				
		}

		public void SortBy(int column, BusNavigatorVirtualTreeListView.DataModel.SortOrder order)
		{
			this.SortBy((Property)column, order);
		}

		public List<BusNavigatorVirtualTreeListView.DataModel.ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
		{
			IList<Property?> converted = new List<Property?>(properties.Count);
			for (int i = 0; i < properties.Count; i++)
			{
				// Converts to nullable so GetLineData can blank one slot with null.
				converted.Add((Property)properties[i]);
			}
			return this.GetLineData(fromTotalPosition, toTotalPosition, converted);
		}
		
		
		public List<BusNavigatorVirtualTreeListView.DataModel.ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
		{
			List<BusNavigatorVirtualTreeListView.DataModel.ILineData> result = new List<BusNavigatorVirtualTreeListView.DataModel.ILineData>();

			// Group rows use the original list, while child rows get null in place of the first
			// Identifier entry, keeping column positions aligned.
			IList<Property?> subProperties = new List<Property?>(properties);
			if (subProperties.Contains(Property.Identifier))
			{
				subProperties[subProperties.IndexOf(Property.Identifier)] = null;
			}

			int position;
			// Enumerates groups starting at the one containing fromTotalPosition, and reports the
			// offset inside it.
			IEnumerable<SizedValue<Pair<GroupValue,IIndexedSorted<int>>>> current = currentIDs.SelectSucceedingElements(fromTotalPosition, out position);
			IIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> it = new EnumeratorIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>>(current.GetEnumerator());

			int totalPosition = fromTotalPosition;
			if (it.HasNext)
			{
				SizedValue<Pair<GroupValue, IIndexedSorted<int>>> currentID = it.Next;
				// The range can start inside a group, so that group's row is skipped and child
				// rows start at offset position-1.
				if (position > 0)
				{
					HandleMainLines(subProperties, it, position - 1, ref totalPosition, toTotalPosition, currentID, result);
				}
				else
				{
					HandleGroupLine(properties, ref totalPosition, currentID, result);
					// A Size above 1 means the group is expanded and has visible child rows to
					// emit.
					if (currentID.Size > 1)
					{
						HandleMainLines(subProperties, it, 0, ref totalPosition, toTotalPosition, currentID, result);
					}
				}
				// Rows are added group by group up to toTotalPosition; the child rows are bounded
				// by the rows left to toTotalPosition.
				while (totalPosition <= toTotalPosition && it.HasNext)
				{
					currentID = it.Next;
					HandleGroupLine(properties, ref totalPosition, currentID, result);
					if (currentID.Size > 1)
					{
						HandleMainLines(subProperties, it, 0, ref totalPosition, toTotalPosition, currentID, result);
					}
				}
			}
			return result;
		}

		private void HandleMainLines(IList<Property?> subProperties, IIterator<SizedValue<Pair<GroupValue, IIndexedSorted<int>>>> it, int position, ref int totalPosition, int maxTotalPosition, SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, List<BusNavigatorVirtualTreeListView.DataModel.ILineData> result)
		{
			// The upper child index moves by the rows still allowed before maxTotalPosition. For
			// example, totalPosition 10, max 14 and position 2 give a request from 2 to 6.
			List<BusNavigatorVirtualTreeListView.DataModel.ILineData> lines = KernelHelper.GetLineData(current.Value.b, service, position, position + maxTotalPosition - totalPosition, subProperties, 1, service.ServiceProvider);
			// Advances by the rows actually returned, which can be fewer than requested near the
			// end of a group.
			totalPosition += lines.Count;
			foreach (BusNavigatorVirtualTreeListView.DataModel.ILineData linedata in lines)
			{
				// The cast relies on KernelHelper returning LineData instances.
				LineData data = (LineData)linedata;
				// Prepends a group-level flag saying whether another group follows. The iterator
				// is not advanced inside this loop, so every line gets the same value.
				data.ParentLines = (
				new List<bool>()
				{
					it.HasNext
				})
				.Concat(linedata.ParentLines).ToArray();
				result.Add(data);
			}
		}

		private void HandleGroupLine(IList<Property?> properties, ref int position, SizedValue<Pair<GroupValue, IIndexedSorted<int>>> current, List<BusNavigatorVirtualTreeListView.DataModel.ILineData> result)
		{
			// Group rows have empty text in every column except Identifier.
			string[] propertyValues = new string[properties.Count];
			for (int k = 0; k < properties.Count; k++)
			{
				propertyValues[k] = string.Empty;
			}
			if (properties.Contains(Property.Identifier))
			{
				propertyValues[properties.IndexOf(Property.Identifier)] = current.Value.a.visible? current.Value.a.ToString() : string.Empty;
			}
			// The third argument is Size > 1, which holds exactly when the group has visible child
			// rows. The successor flag lets the view continue the group-level connector line.
			BusNavigatorVirtualTreeListView.DataModel.ILineData line = new LineData(propertyValues, null, current.Size > 1, true, new bool[] { current.HasSuccessor },current.HasPredecessor, current.HasSuccessor, 0);
			result.Add(line);
			// A group row always takes exactly one row position.
			position++;
		}

		public void Dispose()
		{
			this.DisconnectInternal();
		}

	public int GetSortingGroup(int id)
	{
		// Identifier forms sorting group 0; every other column shares group 1.
		Property p = (Property)id;
		if(p != Property.Identifier)
		{
			return 1;			
		}
		return 0;
	}

	public BusNavigatorVirtualTreeListView.NewTableModel.SortOrderModel GetSortOrderMode(int sortingGroup)
	{
		switch (sortingGroup)
		{
		case 0:
			// Identifier sorting has no None state, matching SortBy and QuerySortOrder, which
			// treat it as ascending or descending only.
			return BusNavigatorVirtualTreeListView.NewTableModel.SortOrderModel.TwoState;
		default:
			return BusNavigatorVirtualTreeListView.NewTableModel.SortOrderModel.ThreeState;
		}
	}

		public void Connect()
		{
			lock (service.SyncRoot)
			{
				this.ConnectInternal();
			}
		}

		public void Disconnect()
		{
			lock (service.SyncRoot)
			{
				this.DisconnectInternal();
			}		
		}

		public object SyncRoot
		{
			get { return service.SyncRoot; }
		}

		/// <summary>
		/// Callers must set hasInverseComparer first, because the comparer direction is read from
		/// it. This runs inside the caller's lock.
		/// </summary>
		private void SetSorting(Property? p)
		{
			service.Indexee = p;
			IComparer<int> comparer = service.GetCurrentComparer(this.hasInverseComparer);
			foreach (var current in this.currentIDs.All)
			{
				current.b.Resort(comparer, sorter);
			}		
		}

		public void IncrementSorting(int property)
		{
			lock (service.SyncRoot)
			{
				Property p = (Property)property;
				// Each click on Identifier flips the group order and leaves the child order
				// unchanged.
				if (p == Property.Identifier)
				{
					this.hasIdentifierInverseComparer = !this.hasIdentifierInverseComparer;
					currentIDs.Resort(((IPairComparer<GroupValue, IIndexedSorted<int>>)currentIDs.Comparer).Inverse, sorter);
					return;
				}
				// CalcSorting advances the column and direction state in place, and SetSorting
				// applies the result.
				Property? currentProp = this.service.Indexee;
				// CalcSorting advances the column and direction state in place; SetSorting then
				// applies the result.
				KernelHelper.CalcSorting(p, ref currentProp, ref this.hasInverseComparer);
				this.SetSorting(currentProp);
			}	
		}


		public  torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder QuerySortOrder(int property)
		{
			torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder result;
			lock (service.SyncRoot)
			{
				Property p = (Property)property;
				if(p == Property.Identifier)
				{
					// The identifier column always reports a direction, never None.
					return (hasIdentifierInverseComparer? torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder.Descending : torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder.Ascending);
				}
				
				// Only the column the service is currently indexed on reports a direction; all
				// others report None.
				if (service.Indexee != null && p == service.Indexee.Value)
				{		
					return (this.hasInverseComparer) ? torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder.Descending : torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder.Ascending;
				}

				result = BusNavigatorVirtualTreeListView.DataModel.SortOrder.None;
			}
			return result;
		}

	}
}
