/*
 * Compares int keys against a data object set through the write-only Data property, and offers an
 * inverse comparer and visitor support.
 */
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public interface IIndirectComparer
        : IComparer<int>
    {
        object Data { set; }
        IComparer<int> Inverse { get; }
        void Accept(IIndirectComparerVisitor visitor);
    }
}
