using System;
using System.Collections.Generic;
using torneTec.BusNavigator.DataStructures.Common;

namespace torneTec.BusNavigator.Monitoring.DataService.Kernels
{
    /// <summary>
    /// A comparer for <see cref="Pair"/>s that only compares first components of the pairs.
    /// @see Pair
    /// </summary>
    public struct PairComparer<A, B> : IComparer<Pair<A, B>>, IPairComparer<A, B> where A : IComparable
    {

        /// <summary>
        /// Compares the first components of given pairs x and y and returns their
        /// relative order. Second component is ignored.
        /// @invariant a.hashCode == b.hashCode && a.equals(b) iff compare(a, b) == 0
        /// </summary>
        /// <param name="x">The left operator</param>
        /// <param name="y">The right operator</param>
        /// <returns>
        /// a positive integer inidicating that x &gt; y if x.a &gt; y.a,
        /// a negative integer inidicating that x &lt; y if x.a &lt; y.a,
        /// 0 otherwise,
        /// </returns>
        public int Compare(Pair<A, B> x, Pair<A, B> y)
        {
            // Only the first component decides the order; pairs with equal a but different b
            // compare as 0.
            return x.a.CompareTo(y.a);
        }

        public IComparer<Pair<A, B>> Inverse
        {
            get
            {
                // A new instance is built on each access; being a struct, this costs no heap
                // state.
                return new InversePairComparer<A, B>();
            }
        }

    }

    /// <summary>
    /// The reverse order of <see cref="PairComparer{A, B}"/>: compares first components only,
    /// from the greatest to the smallest.
    /// </summary>
    public struct InversePairComparer<A, B> : IComparer<Pair<A, B>>, IPairComparer<A, B> where A : IComparable
    {
        public int Compare(Pair<A, B> x, Pair<A, B> y)
        {
            return y.a.CompareTo(x.a);
        }

        public IComparer<Pair<A, B>> Inverse
        {
            get
            {
                return new PairComparer<A, B>();
            }
        }
    }
}
