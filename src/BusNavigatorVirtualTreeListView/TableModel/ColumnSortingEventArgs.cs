/*
 * Immutable event data holding a single column index.
 */
using System;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.TableModel
{
  public struct ColumnSortingEventArgs
  {
    readonly int index;
    public int Index { get { return index; } }

    public ColumnSortingEventArgs(int index)
    {
      this.index = index;
    }
  }
}
