using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService;

namespace torneTec.BusNavigator.Monitoring.DataService.Submarine.PDUsAndFramesView
{
  /// <summary>
  /// Composite pattern wrapper as IValueSupport interface implementation.
  /// </summary>
  public struct CompositumValueSupportWrapper : IValueSupport
  {
    #region Instance Members

    // container holding multiple composite objects
    // this wrapper doesn't really hold the container it is just a view model 
    // so it gets only a reference to the container
    private IList<IComposite> nodes;
 
    #endregion

    #region Constructors

    /// <summary>
    /// Being a struct, copies share the same list; a default instance has a null list, so Count
    /// throws.
    /// </summary>
    public CompositumValueSupportWrapper(IList<IComposite> nodes)
    {
      this.nodes = nodes;
    }

    #endregion

    #region IValueSupport Members

    #region Properties
    
    public int Count
    {
      get { return nodes.Count; }
    }
    #endregion

    #region Methods

    public IHorizontalPropertyGetter GetValueInformation(int index)
    {
      return nodes[index].PropertyGetter;
    }

    public IValueSupport GetNestedValueSupport(int index)
    {
      IComposite comp = nodes[index];
      // A leaf gives null rather than an empty wrapper, so callers must check for null.
      if (comp.HasChildren)
      {
        return new CompositumValueSupportWrapper(comp.Children);
      }
      else
      {
        return null;
      }
    } 

    #endregion

    #endregion
  }
}
