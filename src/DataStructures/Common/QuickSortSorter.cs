using System.Collections.Generic;

namespace torneTec.BusNavigator.DataStructures.Common
{
    /// <summary>
    /// A QuickSort-based sorter, e.g. for <see cref="SortableArray"/>.
    /// </summary>
    public class QuickSortSorter : ISorter
    {
        /// <summary>
        /// QuickSorts values.
        /// </summary>
        public void Sort<T>(T[] values, IComparer<T> c)
        {
            // The generic comparator type is bound to IComparer<T>, so calls go through the
            // interface.
            QuickSortImplementation.QuickSort(values, c);
        }

        /// <summary>
        /// QuickSorts keys and values accordingly.
        /// </summary>
        public void Sort<K, V>(K[] keys, V[] values, IComparer<K> c)
        {
            QuickSortImplementation.QuickSort(keys, values, c);
        }

        /// <summary>
        /// QuickSorts values range.
        /// </summary>
        /// <param name="start">index in <paramref name="values"/> to start sorting at.</param>
        /// <param name="length">Number of values to sort in <paramref name="values"/>.</param>
        public void Sort<T>(T[] values, int start, int length, IComparer<T> c)
        {
            // Converts start/length into inclusive bounds. Example: start 4 with length 3 sorts
            // indices 4..6. A length of 0 gives right = start-1 and sorts nothing.
            QuickSortImplementation.QuickSort(values, start, start + length - 1, c);
        }

        /// <summary>
        /// QuickSorts y keys and values.
        /// </summary>
        /// <param name="start">index in <paramref name="keys"/> to start sorting at.</param>
        /// <param name="length">Number of values value pairs to sort.</param>
        public void Sort<K, V>(K[] keys, V[] values, int start, int length, IComparer<K> c)
        {
            // Same conversion as the single-array overload; both arrays must hold at least
            // start+length elements.
            QuickSortImplementation.QuickSort(keys, values, start, start + length - 1, c);
        }

        /// <summary>
        /// Throws an ArgumentException at the first neighbour pair that is out of order under c.
        /// </summary>
        public void Check<T>(T[] values, IComparer<T> c)
        {
            for (int i = 1; i < values.Length; i++)
            {
                if (c.Compare(values[i - 1], values[i]) > 0)
                {
                    throw new System.ArgumentException("values are not sorted at index " + i);
                }
            }
        }
    }
}
