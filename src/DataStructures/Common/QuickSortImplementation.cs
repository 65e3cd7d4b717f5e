using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.BusNavigator.DataStructures.Common
{
    /// <summary>
    /// Provides a static QuickSort implemention in different scenarios.
    /// It also provides access to an implementation where the comparator type has been resolved
    /// statically at compile time.
    /// </summary>
    public static partial class QuickSortImplementation
    {
        /// <summary>
        /// Sorts values using the static comparator binding mode.
        /// 
        /// ATTENTION: This method may spawn additional tasks to solve the parallel subproblems.
        /// </summary>
        /// <typeparam name="T">Value type array that should be sorted</typeparam>
        /// <typeparam name="C">Comparator type to use for comparission</typeparam>
        /// <param name="values">The values of type that should be sorted</param>
        /// <param name="comparer">The specific instance of comparator type that should be used for comparison</param>
        public static void QuickSort<T, C>(T[] values, C comparer) where C : System.Collections.Generic.IComparer<T>
        {
            // An empty array gives right = -1 and count = 0, which falls through to the sequential
            // path and returns at once.
            QuickSort(values, 0, values.Length - 1, comparer);
        }

        /// <summary>
        /// Sorts keys and values using the static comparator binding mode.
        /// 
        /// ATTENTION: This method may spawn additional tasks to solve the parallel subproblems.
        /// </summary>
        /// <typeparam name="K">Type of the keys that should be sorted</typeparam>
        /// <typeparam name="V">Type of the values that should be sorted</typeparam>
        /// <typeparam name="C">Comparator to use for comparison</typeparam>
        /// <param name="keys">Keys that should be sorted</param>
        /// <param name="values">Values that should be sorted</param>
        /// <param name="comparer">Comparator to use for comparison</param>
        public static void QuickSort<K, V, C>(K[] keys, V[] values, C comparer) where C : System.Collections.Generic.IComparer<K>
        {
            QuickSort(keys, values, 0, keys.Length - 1, comparer);
        }

        /// <summary>
        /// Sorts a subarray using the static comparator binding mode.
        /// 
        /// ATTENTION: This method may spawn additional tasks to solve the parallel subproblems.
        /// </summary>
        /// <typeparam name="T">Value type array that should be sorted</typeparam>
        /// <typeparam name="C">Comparator type to use for comparission</typeparam>
        /// <param name="values">The values of type that should be sorted</param>
        /// <param name="left">Start of range to be sorted in values</param>
        /// <param name="right">End of range to be sorted in values</param>
        /// <param name="comparer">The specific instance of comparator type that should be used for comparison</param>
        public static void QuickSort<T, C>(T[] values, int left, int right, C comparer) where C : System.Collections.Generic.IComparer<T>
        {
            // Bounds are inclusive, so left=0 and right=9 give count 10.
            int count = right - left + 1;

            // Ranges below 131072 elements are sorted on the calling thread without spawning
            // tasks.
            if (count < Constants.SEQUENTIAL_THRESHOLD)
            {
                HybridQuickSort(values, left, right, comparer);
            }
            else
            {
                ParallelHybridQuickSort(values, left, right, comparer);
            }
        }

        /// <summary>
        /// Sorts keys and values using the static comparator binding mode.
        /// 
        /// ATTENTION: This method may spawn additional tasks to solve the parallel subproblems.
        /// </summary>
        /// <typeparam name="K">Type of the keys that should be sorted</typeparam>
        /// <typeparam name="V">Type of the values that should be sorted</typeparam>
        /// <typeparam name="C">Comparator to use for comparison</typeparam>
        /// <param name="keys">Keys that should be sorted</param>
        /// <param name="values">Values that should be sorted</param>
        /// <param name="left">Start of range to be sorted in value and vay array</param>
        /// <param name="right">End of range to be sorted in value and vay array</param>
        /// <param name="comparer">Comparator to use for comparison</param>
        public static void QuickSort<K, V, C>(K[] keys, V[] values, int left, int right, C comparer) where C : System.Collections.Generic.IComparer<K>
        {
            // Inclusive bounds, as in the single-array overload; keys and values must both cover
            // the range.
            int count = right - left + 1;

            if (count < Constants.SEQUENTIAL_THRESHOLD)
            {
                HybridQuickSort(keys, values, left, right, comparer);
            }
            else
            {
                ParallelHybridQuickSort(keys, values, left, right, comparer);
            }
        }

        /// <summary>
        /// HybridQuickSort is a sequential version of QuickSort which uses the given
        /// comparer between values of type T.
        /// Small ranges of less than 32 elements are handled by an insertion sort.
        /// 
        /// Use this method if a small range should be QuickSorted sequentially but efficiently.
        /// 
        /// ATTENTION: This method is desgined to be called by ParallelHybridQuickSort.
        /// </summary>
        /// <typeparam name="T">The Type of values that should be sorted.</typeparam>
        /// <param name="values">The values that should be sorted.</param>
        /// <param name="low">Beginning of the range of values to be sorted.</param>
        /// <param name="high">End of range of values to be sorted (inclusive).</param>
        /// <param name="comparer">Comparator to use for comparison</param>
        public static void HybridQuickSort<T, C>(T[] values, int low, int high, C comparer) where C : System.Collections.Generic.IComparer<T>
        {
            // length is the element count minus one, so a single element (low == high) gives 0 and
            // returns.
            int length = high - low;

            if(length < 1)
            {
                return;
            }

            // Insertionsort
            if (length < Constants.INSERTION_SORT_THRESHOLD)
            {
                // This path runs for at most 32 elements (length below 32); the insertion sort
                // keeps equal elements in their order.
                for (int k = low + 1; k <= high; ++k)
                {
                    int m = k;
                    T temp = values[k];

                    // The strict > 0 stops at equal elements, so they are not moved past each
                    // other.
                    while (m > low && comparer.Compare(values[m - 1], temp) > 0)
                    {
                        values[m] = values[m - 1];
                        --m;
                    }

                    values[m] = temp;
                }

                return;
            }

            // QuickSort

            // Pivot value is the middle value of: first, last and the middle value.
            int mid = low + (length >> 1);

            // These three compare-and-swaps leave values[low] <= values[mid] <= values[high], so
            // the median sits at mid. Example: 9, 5, 1 becomes 1, 5, 9.
            if (comparer.Compare(values[mid], values[low]) < 0)
            {
                T temp = values[low];
                values[low] = values[mid];
                values[mid] = temp;
            }

            if (comparer.Compare(values[high], values[low]) < 0)
            {
                T temp = values[low];
                values[low] = values[high];
                values[high] = temp;
            }

            if (comparer.Compare(values[high], values[mid]) < 0)
            {
                T temp = values[mid];
                values[mid] = values[high];
                values[high] = temp;
            }

            // Pivot Value
            T val = values[mid];

            // going through the array from left and right until both pointers are equal
            int i = low;
            int j = high;

            while (i <= j)
            {
                // No bounds check is needed: values[high] >= pivot stops i, and values[low] <=
                // pivot stops j, during the first pass.
                while (comparer.Compare(values[i], val) < 0)
                {
                    ++i;
                }

                // Elements equal to the pivot stop both scans, which splits runs of duplicates
                // evenly instead of degrading to quadratic time.
                while (comparer.Compare(values[j], val) > 0)
                {
                    --j;
                }

                // Swap
                if (i <= j)
                {
                    // After the swap both indices step past the exchanged pair; when the loop
                    // ends, j < i and [low..j] <= pivot <= [i..high].
                    T temp = values[i];
                    values[i] = values[j];
                    values[j] = temp;
                    ++i;
                    --j;
                }
            }

            // Iterate recursively 
            if (low < j)
            {
                HybridQuickSort(values, low, j, comparer);
            }

            // Elements between j and i, if any, equal the pivot and are already in place.
            if (i < high)
            {
                HybridQuickSort(values, i, high, comparer);
            }
        }

        /// <summary>
        /// HybridQuickSort is a sequential version of QuickSort which uses the given
        /// comparer between keys of type K.
        /// This sequential version is used for small sequences but it also works
        /// for larger values.
        /// 
        /// Use this method if a small range should be QuickSorted sequentially but efficiently.
        /// 
        /// ATTENTION: This method is desgined to be called by ParallelHybridQuickSort.
        /// </summary>
        /// <typeparam name="K">Type of the keys that should be sorted</typeparam>
        /// <typeparam name="V">Type of the values that should be sorted</typeparam>
        /// <typeparam name="C">Comparator to use for comparison</typeparam>
        /// <param name="keys">Keys that should be sorted</param>
        /// <param name="values">Values that should be sorted</param>
        /// <param name="low">Start of range to be sorted in value and vay array</param>
        /// <param name="high">End of range to be sorted in value and vay array</param>
        /// <param name="comparer">Comparator to use for comparison</param>
        public static void HybridQuickSort<K, V, C>(K[] keys, V[] values, int low, int high, C comparer) where C : System.Collections.Generic.IComparer<K>
        {
            int length = high - low;

            if (length < 1)
            {
                return;
            }

            // Insertionsort
            if (length < Constants.INSERTION_SORT_THRESHOLD)
            {
                // Keys and values are shifted together so each value stays paired with its key.
                for (int k = low + 1; k <= high; ++k)
                {
                    int m = k;
                    K tempKey = keys[k];
                    V tempValue = values[k];

                    // Only keys are compared; values are never looked at.
                    while (m > low && comparer.Compare(keys[m - 1], tempKey) > 0)
                    {
                        keys[m] = keys[m - 1];
                        values[m] = values[m - 1];
                        --m;
                    }

                    keys[m] = tempKey;
                    values[m] = tempValue;
                }
                return;
            }

            // QuickSort

            // Pivot value is the middle value of: first, last and the middle value.
            int mid = low + (length >> 1);

            // This median-of-three works on keys, and every key swap is mirrored in values.
            if (comparer.Compare(keys[mid], keys[low]) < 0)
            {
                K keyTemp = keys[low];
                V valueTemp = values[low];

                keys[low] = keys[mid];
                keys[mid] = keyTemp;

                values[low] = values[mid];
                values[mid] = valueTemp;
            }

            if (comparer.Compare(keys[high], keys[low]) < 0)
            {
                K keyTemp = keys[low];
                V valueTemp = values[low];

                keys[low] = keys[high];
                keys[high] = keyTemp;

                values[low] = values[high];
                values[high] = valueTemp;
            }

            if (comparer.Compare(keys[high], keys[mid]) < 0)
            {
                K keyTemp = keys[mid];
                V valueTemp = values[mid];

                keys[mid] = keys[high];
                keys[high] = keyTemp;

                values[mid] = values[high];
                values[high] = valueTemp;
            }

            // Pivot Value
            K val = keys[mid];

            // going through the array from left and right until both pointers are equal
            int i = low;
            int j = high;

            while (i <= j)
            {
                // The sentinel argument is the same as in the single-array version; the
                // median-of-three keeps the scans inside [low, high].
                while (comparer.Compare(keys[i], val) < 0)
                {
                    ++i;
                }

                while (comparer.Compare(keys[j], val) > 0)
                {
                    --j;
                }

                // Swap
                if (i <= j)
                {
                    K keyTemp = keys[i];
                    V valueTemp = values[i];

                    keys[i] = keys[j];
                    values[i] = values[j];

                    keys[j] = keyTemp;
                    values[j] = valueTemp;

                    ++i;
                    --j;
                }
            }

            // Iterate recursively 
            if (low < j)
            {
                HybridQuickSort(keys, values, low, j, comparer);
            }

            if (i < high)
            {
                HybridQuickSort(keys, values, i, high, comparer);
            }
        }
    }
}
