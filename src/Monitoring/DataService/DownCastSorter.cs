/*
 * Sorts a whole array, or a key array together with a companion value array, either over the full
 * length or over a start/length slice. When the element or key type is int and the comparer also
 * implements IIndirectComparer, the array is reinterpreted as int[] and a visitor is passed to the
 * comparer's Accept. Accept calls back the Visit overload for the comparer's own concrete type, so
 * QuickSortImplementation.QuickSort receives that concrete type as a generic argument rather than
 * the IComparer<T> interface. Every other case goes straight to the matching
 * QuickSortImplementation overload with the comparer as given. All ranges handed on are inclusive
 * left/right bounds.
 */
namespace torneTec.BusNavigator.Monitoring.DataService
{
    using torneTec.BusNavigator.DataStructures.Common;
    using torneTec.BusNavigator.Monitoring.DataService.Comparers;
    using System;
    using System.Collections.Generic;

    public class DownCastSorter : ISorter
    {
        /// <summary>
        /// Captures the int key array, the value array and inclusive bounds at construction.
        /// Whichever Visit overload the comparer calls then runs the keyed quicksort over
        /// keys[left..right], passing values alongside.
        /// </summary>
        class KeyValueSortVisitor<T> : IIndirectComparerVisitor
        {
            int[] keys;
            T[] values;
            int left;
            int right;

            public KeyValueSortVisitor(int[] keys, T[] values, int left, int right)
            {
                this.keys = keys;
                this.values = values;
                this.left = left;
                this.right = right;
            }

            /// <summary>
            /// T0 is the comparer's own type parameter and is unrelated to T, the value element
            /// type. Each overload differs only in the concrete comparer type it names as
            /// QuickSort's third type argument.
            /// </summary>
            public void Visit<T0>(ArrayComparableIndirectComparer<T0> arrayComparer) where T0 : IComparable
            {
                QuickSortImplementation.QuickSort<int, T, ArrayComparableIndirectComparer<T0>>(keys, values, left, right, arrayComparer);
            }

            public void Visit<T0>(ComparableIndirectComparer<T0> comparer) where T0 : IComparable
            {
                QuickSortImplementation.QuickSort<int, T, ComparableIndirectComparer<T0>>(keys, values, left, right, comparer);
            }

            public void Visit<T0>(InverseArrayComparableIndirectComparer<T0> comparer) where T0 : IComparable
            {
                QuickSortImplementation.QuickSort<int, T, InverseArrayComparableIndirectComparer<T0>>(keys, values, left, right, comparer);
            }

            public void Visit<T0>(InverseComparableIndirectComparer<T0> comparer) where T0 : IComparable
            {
                QuickSortImplementation.QuickSort<int, T, InverseComparableIndirectComparer<T0>>(keys, values, left, right, comparer);
            }

            public void Visit(InverseNaturalIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, T, InverseNaturalIndirectComparer>(keys, values, left, right, comparer);
            }

            public void Visit(InverseStringIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, T, InverseStringIndirectComparer>(keys, values, left, right, comparer);
            }

            public void Visit(NaturalIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, T, NaturalIndirectComparer>(keys, values, left, right, comparer);
            }

            public void Visit(StringIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, T, StringIndirectComparer>(keys, values, left, right, comparer);
            }

            public void Visit<T0>(GenericComparableIndirectComparer<T0> comparer) where T0 : IComparable<T0>
            {
                QuickSortImplementation.QuickSort<int, T, GenericComparableIndirectComparer<T0>>(keys, values, left, right, comparer);
            }

            public void Visit<T0>(GenericInverseComparableIndirectComparer<T0> comparer) where T0 : IComparable<T0>
            {
                QuickSortImplementation.QuickSort<int, T, GenericInverseComparableIndirectComparer<T0>>(keys, values, left, right, comparer);
            }
        }

        /// <summary>
        /// Does the same dispatch as KeyValueSortVisitor, but for a lone int array with no
        /// companion values. The bounds are again inclusive.
        /// </summary>
        class ValueSortVisitor : IIndirectComparerVisitor
        {
            int[] values;
            int left;
            int right;

            public ValueSortVisitor(int[] values, int left, int right)
            {
                this.values = values;
                this.left = left;
                this.right = right;
            }

            public void Visit<T>(ArrayComparableIndirectComparer<T> arrayComparer) where T : IComparable
            {
                QuickSortImplementation.QuickSort<int, ArrayComparableIndirectComparer<T>>(values, left, right, arrayComparer);
            }

            public void Visit<T>(ComparableIndirectComparer<T> comparer) where T : IComparable
            {
                QuickSortImplementation.QuickSort<int, ComparableIndirectComparer<T>>(values, left, right, comparer);
            }

            public void Visit<T>(InverseArrayComparableIndirectComparer<T> comparer) where T : IComparable
            {
                QuickSortImplementation.QuickSort<int, InverseArrayComparableIndirectComparer<T>>(values, left, right, comparer);
            }

            public void Visit<T>(InverseComparableIndirectComparer<T> comparer) where T : IComparable
            {
                QuickSortImplementation.QuickSort<int, InverseComparableIndirectComparer<T>>(values, left, right, comparer);
            }

            public void Visit(InverseNaturalIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, InverseNaturalIndirectComparer>(values, left, right, comparer);
            }

            public void Visit(InverseStringIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, InverseStringIndirectComparer>(values, left, right, comparer);
            }

            public void Visit(NaturalIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, NaturalIndirectComparer>(values, left, right, comparer);
            }

            public void Visit(StringIndirectComparer comparer)
            {
                QuickSortImplementation.QuickSort<int, StringIndirectComparer>(values, left, right, comparer);
            }

            public void Visit<T>(GenericComparableIndirectComparer<T> comparer) where T : IComparable<T>
            {
                QuickSortImplementation.QuickSort<int, GenericComparableIndirectComparer<T>>(values, left, right, comparer);
            }

            public void Visit<T>(GenericInverseComparableIndirectComparer<T> comparer) where T : IComparable<T>
            {
                QuickSortImplementation.QuickSort<int, GenericInverseComparableIndirectComparer<T>>(values, left, right, comparer);
            }
        }

        /// <summary>
        /// For the whole-array form the right bound is Length - 1, so an empty array gives left 0
        /// and right -1.
        /// </summary>
        private void Sort(int[] values, IIndirectComparer comparer)
        {
            comparer.Accept(new ValueSortVisitor(values, 0, values.Length - 1));
        }

        /// <summary>
        /// The right bound is taken from values.Length, not keys.Length.
        /// </summary>
        private void Sort<T>(int[] keys, T[] values, IIndirectComparer comparer)
        {
            comparer.Accept(new KeyValueSortVisitor<T>(keys, values, 0, values.Length - 1));
        }

        private void Sort(int[] values, int left, int right, IIndirectComparer comparer)
        {
            comparer.Accept(new ValueSortVisitor(values, left, right));
        }

        private void Sort<T>(int[] keys, T[] values, int left, int right, IIndirectComparer comparer)
        {
            comparer.Accept(new KeyValueSortVisitor<T>(keys, values, left, right));
        }

        public void Check<T>(T[] values, IComparer<T> c)
        {
            for (int i = 0; i < values.Length - 1; i++)
            {
            }
        }

        /// <summary>
        /// typeof(T) == typeof(int) is tested for each generic instantiation. C# won't cast T[] to
        /// int[] directly, so the cast goes through object, and it succeeds at runtime only because
        /// T is int on this path. Example: T = int with a NaturalIndirectComparer runs
        /// ValueSortVisitor over 0..Length-1 and ends in QuickSort&lt;int,
        /// NaturalIndirectComparer&gt;.
        /// </summary>
        public void Sort<T>(T[] values, IComparer<T> c)
        {
            if (typeof(T) == typeof(int) && c is IIndirectComparer)
            {
                Sort((int[])(object)values, (IIndirectComparer)c);
            }
            else
            {
                QuickSortImplementation.QuickSort(values, c);
            }
        }

        /// <summary>
        /// Only the key type is tested; V stays generic and becomes KeyValueSortVisitor&lt;V&gt;'s
        /// value type.
        /// </summary>
        public void Sort<K, V>(K[] keys, V[] values, IComparer<K> c)
        {
            if (typeof(K) == typeof(int) && c is IIndirectComparer)
            {
                Sort((int[])(object)keys, values, (IIndirectComparer)c);
            }
            else
            {
                QuickSortImplementation.QuickSort(keys, values, c);
            }
        }

        /// <summary>
        /// start and length become the inclusive bounds start..start + length - 1. For example,
        /// start 10 and length 5 sorts indices 10 to 14, and length 0 gives right = start - 1.
        /// </summary>
        public void Sort<T>(T[] values, int start, int length, IComparer<T> c)
        {
            if (typeof(T) == typeof(int) && c is IIndirectComparer)
            {
                Sort((int[])(object)values, start, start + length - 1, (IIndirectComparer)c);
            }
            else
            {
                QuickSortImplementation.QuickSort(values, start, start + length - 1, c);
            }
        }

        /// <summary>
        /// Uses the same start/length to inclusive-bounds conversion as the value-only overload,
        /// applied to the key array.
        /// </summary>
        public void Sort<K, V>(K[] keys, V[] values, int start, int length, IComparer<K> c)
        {
            if (typeof(K) == typeof(int) && c is IIndirectComparer)
            {
                Sort((int[])(object)keys, values, start, start + length - 1, (IIndirectComparer)c);
            }
            else
            {
                QuickSortImplementation.QuickSort(keys, values, start, start + length - 1, c);
            }
        }
    }
}
