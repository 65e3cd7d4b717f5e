/*
 * Lists available and default integer property ids and gives a display string for each id.
 */
using System.Collections.Generic;

namespace VirtualTreeListViewInterfaces
{
    public interface IColumnSource
    {
        IEnumerable<int> AvailableProperties { get; }
        IEnumerable<int> DefaultProperties { get; }

        string GetDisplayStringForProperty(int id);
    }
}
