/*
 * Adds expanding and collapsing the row at a total position to sorting.
 */
using System;

namespace VirtualTreeListViewInterfaces
{
    public interface ITableModelManipulation : IListSortable
    {
        void Expand(Int32 totalPosition);
        void Collapse(Int32 totalPosition);
    }
}
