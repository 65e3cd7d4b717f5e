/*
 * Keeps a sorted list of buffer positions from a FlexRay data service and serves it to a virtual
 * tree list view as a table model. The service's buffer events keep the list current: an addition
 * inserts a position, and a replacement deletes the position before the element changes and
 * inserts it again afterward. Every table and sorting call locks the service's SyncRoot and hands
 * the tree to KernelHelper for expansion, counts and line data. Sorting changes the service's
 * Indexee and reorders the tree with the comparer for that property and direction.
 */
namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated {
  using System;
  using System.Collections.Generic;
  using torneTec.BusNavigator.BusMonitoringControl.Data;
  using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
  using torneTec.BusNavigator.DataStructures.Common;
  using torneTec.BusNavigator.DataStructures.Interface;
  using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
  using torneTec.BusNavigator.Monitoring.DataService;
  using torneTec.BusNavigator.Monitoring.DataService.Common;
  using torneTec.BusNavigator.Monitoring.DataService.Generated;
  using torneTec.BusNavigator.Monitoring.DataService.Data;
  using torneTec.BusNavigator.MonitoringControl;
  using VirtualTreeListViewInterfaces;


  public class FLXFreeView<DecoderType> : IKernel , ITableModel , ITableModelManipulation, IListSortable, IDisposable 
  where DecoderType : IFLXDatagramDecoder {
    IDataService<FLXDatagram, DecoderType> index;
    /// <summary>
    /// Buffer positions, kept in the order of the service's current comparer.
    /// </summary>
    IIndexedSorted<int> messages;

    /// <summary>
    /// Direction flag passed to GetCurrentComparer; IncrementSorting updates it, and QuerySortOrder
    /// reports true as descending.
    /// </summary>
    bool hasInverseComparer;
    
    public bool HasInverseComparer {
      get { 
        return hasInverseComparer;
      }
    }
    
     ISorter sorter = new DownCastSorter();

    public  FLXFreeView(IDataService<FLXDatagram, DecoderType> index, int initialValuesStart, int initialValuesEnd, bool inverseComparer) {
      this.index = index;
      // Holds every position from start to end inclusive, so 3 and 7 give the five values 3 to 7;
      // an end of start - 1 gives an empty array, and a smaller end makes the length negative so
      // the allocation throws.
      Int32[] values = new Int32[initialValuesEnd - initialValuesStart + 1];
      int i = 0;
      for (int g = initialValuesStart; g <= initialValuesEnd; ++g) {
        values[i++] = g;
      }
      this.hasInverseComparer = inverseComparer;
      // Sorts the values first with the same comparer the tree is built with, so the tree receives
      // them already in its order.
      sorter.Sort( values, this.index.GetCurrentComparer(inverseComparer));
      this.messages = new OrderStatisticTree< int>(values, this.index.GetCurrentComparer(inverseComparer));
      // Subscribes only after messages is assigned, so events never reach a null tree.
      ConnectInternal();
    }
    
    public FLXFreeView(IDataService<FLXDatagram, DecoderType> index, bool inverseComparer) {
      this.index = index;
      this.hasInverseComparer = inverseComparer;
      // Starts empty; positions arrive only through the ElementAdded and ElementReplaced events.
      this.messages = new OrderStatisticTree<Int32>(this.index.GetCurrentComparer(inverseComparer));
      ConnectInternal();
    }

    private void ConnectInternal()
    {
        index.BufferIndexedValueEventSupport.ElementAdded += new IndexValueEventHandler(OnElementAdded);
        index.BufferIndexedValueEventSupport.ElementReplacing += new IndexValueEventHandler(OnElementReplacing);
        index.BufferIndexedValueEventSupport.ElementReplaced += new IndexValueEventHandler(OnElementReplaced);
    }
    

    
    /// <summary>
    /// Removes the position while the element still holds its old content, so the tree finds it
    /// under the order it was inserted with; OnElementReplaced adds it back under the new content.
    /// </summary>
    private void OnElementReplacing(object sender, int index) {
      messages.Delete(index);
    }

    public void OnElementReplaced(Object sender, int index) {
       OnElementAdded(sender, index);
    }
    
    public void OnElementAdded(Object sender, int index) {
      messages.Add(index);
    }
       
    #region Table model implementation
    /// <summary>
    /// Expands the node at the given position.
    /// </summary>
    /// <param name="totalPosition">The total position of the node to be expanded.</param>
    public void Expand(int totalPosition) {
        lock (index.SyncRoot) {
            KernelHelper.Expand(index, messages, totalPosition);
      }
    }
    
    public void Collapse(int totalPosition) {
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
              return KernelHelper.GetCount(messages);
          }
      }
    }
    
    void SortBy( Property property, SortOrder order)
    {
    }
  
    public List<ILineData> GetLineData(int fromTotalPosition, int toTotalPosition, IList<int> properties)
    {
        IList<Property?> newlist = new List<Property?>(properties.Count);
        for (int i = 0; i < properties.Count; ++i) {
            // Casts each int to Property and wraps it as a nullable for the Property? overload.
            newlist.Add((Property) (properties[i]));
        }
        return GetLineData(fromTotalPosition, toTotalPosition,newlist);
    }
    
    public List<ILineData> GetLineData( int fromTotalPosition, int toTotalPosition, IList<Property?> properties )
    {
        lock (index.SyncRoot) 
        {
            return KernelHelper.GetLineData(messages,index,fromTotalPosition, toTotalPosition, properties, 0, index.ServiceProvider);
        }
    }
    
    public void Dispose()
    {
      this.DisconnectInternal();
    }

    private void DisconnectInternal ()
    {
      // Removing a newly created delegate works because delegates compare equal when they wrap the
      // same method on the same instance.
      index.BufferIndexedValueEventSupport.ElementAdded -= new IndexValueEventHandler(OnElementAdded);
      index.BufferIndexedValueEventSupport.ElementReplaced -= new IndexValueEventHandler(OnElementReplaced);
      index.BufferIndexedValueEventSupport.ElementReplacing -= new IndexValueEventHandler(OnElementReplacing);
    }
    
    public void Connect() 
    {
      lock (index.SyncRoot) 
      {
        ConnectInternal();
      }
    }

    public void Disconnect() 
    {
      lock (index.SyncRoot) 
      {
        DisconnectInternal();
      }
    }
  
    public object SyncRoot {
      get {
        return index.SyncRoot;
      }
    }

    void SetSorting(Property? p) {
      index.Indexee = p;
      // Indexee is set before GetCurrentComparer is called, and the tree is then reordered with
      // that comparer and the shared sorter.
      messages.Resort( index.GetCurrentComparer(this.hasInverseComparer), sorter);
    }

    public void IncrementSorting(int property) 
    {
      lock (index.SyncRoot) 
      {
    	Property p = (Property) property;
    	Property? ownIndex = index.Indexee;
    	// KernelHelper works out the new sort property and direction from the requested column,
    	// the current property and the current direction, and writes the direction straight into
    	// the field.
    	KernelHelper.CalcSorting(p, ref ownIndex, ref this.hasInverseComparer);
        SetSorting(ownIndex);
      }
    }
    
    public SortOrder QuerySortOrder(int property)
    {
      lock (index.SyncRoot) 
      {
    	Property p = (Property) property;
    	Property? ownIndex = index.Indexee;
    	if (ownIndex.HasValue) {
    		// Only the column that currently sorts reports a direction; inverse order reads as
    		// Descending, normal order as Ascending.
    		if (p == index.Indexee.Value) {
	    		return (hasInverseComparer == true) ? SortOrder.Descending : SortOrder.Ascending;
    	    }
    	}
        return SortOrder.None;
      }
    }
    
    #endregion
  }
}
