/*
 * Exposes the reverse ordering for comparisons of Pair<A, B> values.
 */
using System.Collections;
using System.Collections.Generic;

using torneTec.BusNavigator.DataStructures.Common;

namespace torneTec.BusNavigator.Monitoring.DataService.Kernels
{
    public interface IPairComparer<A, B>
    {
        IComparer<Pair<A, B>> Inverse { get; }
    }
}
