using System.Collections.Generic;
using torneTec.BusNavigator.DataStructures.Common;

namespace torneTec.BusNavigator.DataStructures.Interface
{
    /// <summary>
    /// Sorted collection whose order comes only from Comparer; Resort swaps that comparer and
    /// re-establishes the order through the given sorter.
    /// </summary>
    public interface ISorted<T>
    {
        void Add(T t);
        bool Contains(T t);
        /// <summary>
        /// the lookup only compares the data with the comparer, calls to Equals are not necessary
        /// in some implementations(e.g. Akria Maps)
        /// can lead to too much memory consumption
        /// in some implementation called regardless if there are some elements in the list
        /// </summary>
        bool Get(T t, out T r);
        bool Delete(T t);
        /// <summary>
        /// Successors and predecessors are taken relative to t in the current comparer order.
        /// </summary>
        IEnumerable<T> GetSuccessors(T t);
        IEnumerable<T> GetPredecessors(T t);
        IEnumerable<T> All { get; }
        T Minimum { get; }
        T Maximum { get; }
        IComparer<T> Comparer { get; }
        /// <summary>
        /// After this call, Minimum, Maximum and enumeration follow newComparer.
        /// </summary>
        void Resort(IComparer<T> newComparer, ISorter sorter);
        int Count { get; }
        void Clear();
    }
}
