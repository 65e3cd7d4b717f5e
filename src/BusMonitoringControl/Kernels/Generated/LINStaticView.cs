using System;
using System.Collections.Generic;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using VirtualTreeListViewInterfaces;

namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated
{
  public partial class LINStaticView<DecoderType> : IKernel, ITableModel, ITableModelManipulation, IListSortable, IDisposable
    where DecoderType : ILINDatagramDecoder
  {
    /// <summary>
    /// The service supplies the buffer, comparer, decoder and the lock that every public member of
    /// this view takes.
    /// </summary>
    private IDataService<LINDatagram, DecoderType> service;
    private LINDatagram[] directAccess;
    private DecoderType decoder;
    private IIndexedSorted<int> currentMessages;
    private readonly Dictionary<LIN_Identifier, int> currentIDs;
    private Dictionary<LIN_Identifier, int> exChildCounts;
    private ISorter sorter = new DownCastSorter();
    private bool hasInverseComparer;
    /// <summary>
    /// Initializer.
    /// </summary>
    /// <param name="index">The LINEventDataService&lt;DecoderType&gt; object.</param>
    /// <param name="inverseComparer">Desired comparer behaviour.</param>
    public LINStaticView(IDataService<LINDatagram, DecoderType> index, bool inverseComparer)
    {
      // The service must be assigned before ConnectInternal, which reads it to subscribe to the
      // buffer events.
      service = index;
      this.directAccess = index.DirectAccess;
      this.hasInverseComparer = inverseComparer;
      // The tree starts empty and is ordered by the comparer for the service's current column and
      // the requested direction.
      currentMessages = new OrderStatisticTree<int>(service.GetCurrentComparer(inverseComparer));
      currentIDs = new Dictionary<LIN_Identifier, int>();
      exChildCounts = new Dictionary<LIN_Identifier, int>();
      this.decoder = index.Decoder;
      ConnectInternal();
    }


    /// <summary> 
    /// Gets a value indicating whether this kernel has an inverse comparer.
    /// </summary>
    public bool HasInverseComparer
    {
      get
      {
        return hasInverseComparer;
      }
    }

    // connects event handler
    private void ConnectInternal()
    {
      directAccess = service.DirectAccess;
      service.BufferIndexedValueEventSupport.ElementAdded += ElementAdded;
      service.BufferIndexedValueEventSupport.ElementReplaced += ElementReplaced;
      service.BufferIndexedValueEventSupport.ElementReplacing += ElementReplacing;
    }

    // disconnects event handler
    private void DisconnectInternal()
    {
      directAccess = null;
      service.BufferIndexedValueEventSupport.ElementAdded -= ElementAdded;
      service.BufferIndexedValueEventSupport.ElementReplaced -= ElementReplaced;
      service.BufferIndexedValueEventSupport.ElementReplacing -= ElementReplacing;
    }


    #region IKernel Members

    /// <summary>
    /// Expands the item at the absolute position.
    /// </summary>
    /// <param name="totalPosition">The pdu position of the parent node of the expanded frame.</param>
    public void Expand(int totalPosition)
    {
      // All reads and changes of currentMessages happen under the service's SyncRoot, the same
      // object this kernel exposes as SyncRoot.
      lock (this.service.SyncRoot)
      {
        KernelHelper.Expand(service, currentMessages, totalPosition);
      }
    }

    /// <summary>
    /// Collapses the item at the absolute position.
    /// </summary>
    /// <param name="totalPosition">The pdu position of the parent node of the collapsed frame.</param>
    public void Collapse(int totalPosition)
    {
      lock (service.SyncRoot)
      {
        KernelHelper.Collapse(currentMessages, totalPosition);
      }
    }

    /// <summary>
    /// Gets the number of total items.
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
    /// Gets an enumerable containing the line data information.
    /// </summary>
    /// <param name="fromTotalPosition">From absolute position.</param>
    /// <param name="toTotalPosition">To absolute position.</param>
    /// <param name="properties">The different properties.</param>
    /// <returns>Returns an enumerable containing line datas.</returns>
    public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
    {
      // Casting an int to Property does no range check, so numbers outside the enum reach the
      // overload below unchanged.
      IList<Property?> list = new List<Property?>(properties.Count);
      for (int i = 0; i < properties.Count; i++)
      {
        list.Add((Property)properties[i]);
      }
      return GetLineData(fromTotalPosition, toTotalPosition, list);
    }

    /// <summary>
    /// Gets an enumerable containing the line data information.
    /// </summary>
    /// <param name="fromTotalPosition">From absolute position.</param>
    /// <param name="toTotalPosition">To absolute position.</param>
    /// <param name="properties">The different properties.</param>
    /// <returns>Returns an enumerable containing line datas.</returns>
    public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<Property?> properties)
    {
      lock (service.SyncRoot)
      {
        return KernelHelper.GetLineData(currentMessages, service, fromTotalPosition, toTotalPosition, properties, 0, service.ServiceProvider);
      }
    }

    /// <summary>
    /// Releases this instance.
    /// </summary>
    public void Dispose()
    {
      // Handlers are unhooked only for a dynamic service; for a static one they stay attached
      // after Dispose.
      if (service.IsDynamic)
      {
        DisconnectInternal();
      }
    }


    /// <summary>
    /// Each call adds the handlers again, so calling Connect twice without Disconnect delivers
    /// every buffer event twice.
    /// </summary>
    public void Connect()
    {
      ConnectInternal();
    }

    public void Disconnect()
    {
      DisconnectInternal();
    }


    /// <summary>
    /// Thread sync object.
    /// </summary>
    public object SyncRoot
    {
      get
      {
        return service.SyncRoot;
      }
    }

    // Sets the resort of the sorting column.
    private void SetSorting(Property? p)
    {
      // Indexee is changed before GetCurrentComparer is called, so Resort receives the comparer
      // for the new column.
      service.Indexee = p;
      this.currentMessages.Resort(service.GetCurrentComparer(hasInverseComparer), sorter);
    }

    #endregion

    #region ITableModel Members

    /// <summary>
    /// Increments the sorting order of the given column.
    /// </summary>
    /// <param name="property">The number of the data column.</param>
    public void IncrementSorting(int property)
    {
      lock (service.SyncRoot)
      {
        Property p = (Property)property;
        Property? current = service.Indexee;
        // CalcSorting may change both the column and the direction; the direction is written
        // straight into the field read by QuerySortOrder.
        KernelHelper.CalcSorting(p, ref current, ref hasInverseComparer);
        SetSorting(current);
      }
    }

    /// <summary>
    /// Gets the sort order of the given property.
    /// </summary>
    /// <param name="property">The number of the property.</param>
    /// <returns>The sort order of the given data column.</returns>
    public SortOrder QuerySortOrder(int property)
    {
      lock (service.SyncRoot)
      {
        Property p = (Property)property;
        Property? sorting = service.Indexee;
        // A null Indexee means the list is unsorted, and every column then reports None.
        if (sorting.HasValue)
        {
          if (p == service.Indexee.Value)
          {
            return hasInverseComparer ? SortOrder.Descending : SortOrder.Ascending;
          }
        }
        return SortOrder.None;
      }
    }

    #endregion
  }
}
