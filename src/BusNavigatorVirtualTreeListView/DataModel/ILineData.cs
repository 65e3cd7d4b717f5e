/*
 * Read-only view of one tree-list row: its column strings, also reachable through the indexer,
 * plus icon name, color, expand state, nesting level, sibling flags and per-level ParentLines
 * flags.
 */
using System;
using System.Drawing;
namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel
{
    public interface ILineData
    {
        String[] Values { get; }
        String IconName { get; }
        Boolean Expanded { get; }
        Boolean IsExpandable { get; }
        Boolean[] ParentLines { get; }
        Boolean FirstSibling { get; }
        Boolean LastSibling { get; }
        Int32 Level { get; }
        String this[Int32 index] { get; }
        Color Color { get; }
    }
}
