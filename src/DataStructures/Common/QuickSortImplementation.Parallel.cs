using System.Collections.Generic;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.DataStructures.Common
{
    public static partial class QuickSortImplementation
    {
        /// <summary>
        /// Parallel QuickSort for large ranges: partitions like HybridQuickSort, then sorts both
        /// parts at once through QuickSort, which goes parallel again only for parts of at least
        /// Constants.SEQUENTIAL_THRESHOLD elements.
        /// </summary>
        /// <param name="low">Beginning of the range of values to be sorted.</param>
        /// <param name="high">End of range of values to be sorted (inclusive).</param>
        public static void ParallelHybridQuickSort<T, C>(T[] values, int low, int high, C comparer) where C : IComparer<T>
        {
            if (high - low < Constants.INSERTION_SORT_THRESHOLD)
            {
                HybridQuickSort(values, low, high, comparer);
                return;
            }

            // Median of first, middle and last value as the pivot, as in HybridQuickSort.
            int mid = low + ((high - low) >> 1);
            if (comparer.Compare(values[mid], values[low]) < 0) Swap(values, low, mid);
            if (comparer.Compare(values[high], values[low]) < 0) Swap(values, low, high);
            if (comparer.Compare(values[high], values[mid]) < 0) Swap(values, mid, high);
            T val = values[mid];

            int i = low;
            int j = high;
            while (i <= j)
            {
                while (comparer.Compare(values[i], val) < 0) ++i;
                while (comparer.Compare(values[j], val) > 0) --j;
                if (i <= j)
                {
                    Swap(values, i, j);
                    ++i;
                    --j;
                }
            }

            Parallel.Invoke(Constants.PARALLEL_OPTIONS,
                () => QuickSort(values, low, j, comparer),
                () => QuickSort(values, i, high, comparer));
        }

        /// <summary>
        /// Parallel QuickSort of keys for large ranges; every key move is mirrored in values.
        /// </summary>
        public static void ParallelHybridQuickSort<K, V, C>(K[] keys, V[] values, int low, int high, C comparer) where C : IComparer<K>
        {
            if (high - low < Constants.INSERTION_SORT_THRESHOLD)
            {
                HybridQuickSort(keys, values, low, high, comparer);
                return;
            }

            int mid = low + ((high - low) >> 1);
            if (comparer.Compare(keys[mid], keys[low]) < 0) Swap(keys, values, low, mid);
            if (comparer.Compare(keys[high], keys[low]) < 0) Swap(keys, values, low, high);
            if (comparer.Compare(keys[high], keys[mid]) < 0) Swap(keys, values, mid, high);
            K val = keys[mid];

            int i = low;
            int j = high;
            while (i <= j)
            {
                while (comparer.Compare(keys[i], val) < 0) ++i;
                while (comparer.Compare(keys[j], val) > 0) --j;
                if (i <= j)
                {
                    Swap(keys, values, i, j);
                    ++i;
                    --j;
                }
            }

            Parallel.Invoke(Constants.PARALLEL_OPTIONS,
                () => QuickSort(keys, values, low, j, comparer),
                () => QuickSort(keys, values, i, high, comparer));
        }

        private static void Swap<T>(T[] values, int a, int b)
        {
            T temp = values[a];
            values[a] = values[b];
            values[b] = temp;
        }

        private static void Swap<K, V>(K[] keys, V[] values, int a, int b)
        {
            Swap(keys, a, b);
            Swap(values, a, b);
        }
    }
}
