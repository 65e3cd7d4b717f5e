/*
 * Keeps cached copies of the smallest and largest value beside a red-black tree and serves them
 * through the explicit ISorted members. Those members wrap the base Add, Delete, Resort and Clear
 * and refresh the caches afterwards. Insert and ExtractMax go through the same members, so the
 * caches stay in step only while changes use the ISorted path or the constructors.
 */
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;

namespace torneTec.BusNavigator.DataStructures.RedBlackTree
{
    /// <summary>
    /// A red-black tree that caches its minimum and maximum and can be used as a max heap.
    /// </summary>
    /// <typeparam name="T">Type of the stored values</typeparam>
    public class RedBlackTreeHeap<T> : RedBlackTree<T>, ISorted<T>, IMaxHeap<T>
    {
        /// <summary>
        /// These hold default(T) while the tree is empty; in that case the ISorted Minimum and
        /// Maximum getters throw instead of returning them.
        /// </summary>
        private T maximum = default(T);
        private T minimum = default(T);

        protected RedBlackTreeHeap()
        {
        }

        public RedBlackTreeHeap(IComparer<T> comparer) : base(comparer)
        {
        }

        public RedBlackTreeHeap(T[] initialValues, IComparer<T> comparer) : base(initialValues, comparer)
        {
            // The caches are filled from the base tree after bulk construction, because the base
            // constructor does not call the ISorted Add path; an empty tree keeps the defaults.
            if (count > 0)
            {
                maximum = Maximum;
                minimum = Minimum;
            }
        }

        void ISorted<T>.Add(T t)
        {
            Add(t);

            if (count == 1)
            {
                maximum = t;
                minimum = t;
                return;
            }

            // A value above the maximum cannot also be below the minimum, so the second check is
            // skipped; a value equal to either bound changes neither cache.
            if (Comparer.Compare(t, maximum) > 0)
            {
                maximum = t;
                return;
            }

            if (Comparer.Compare(t, minimum) < 0)
            {
                minimum = t;
            }
        }

        bool ISorted<T>.Delete(T t)
        {
            if (Delete(t))
            {
                if (count == 0)
                {
                    minimum = default(T);
                    maximum = default(T);
                }
                else
                {
                    // Only a deleted bound forces a lookup in the tree; with values 1, 5, 5,
                    // deleting 5 re-reads Maximum and still gets 5 from the remaining copy.
                    if (Comparer.Compare(t, maximum) >= 0)
                    {
                        maximum = Maximum;
                    }
                    else if (Comparer.Compare(t, minimum) <= 0)
                    {
                        minimum = Minimum;
                    }
                }
                return true;
            }
            return false;
        }

        T ISorted<T>.Minimum
        {
            get
            {
                if (count == 0)
                {
                    throw new ArgumentOutOfRangeException("empty tree empty has no minimum");
                }
                return minimum;
            }
        }

        T ISorted<T>.Maximum
        {
            get
            {
                if (count == 0)
                {
                    throw new ArgumentOutOfRangeException("empty tree empty has no maximum");
                }
                return maximum;
            }
        }

        void ISorted<T>.Resort(IComparer<T> newComparer, ISorter sorter)
        {
            base.Resort(newComparer, sorter);
            // A new comparer can reorder the values completely, so both caches are read again from
            // the tree.
            if (count > 0)
            {
                minimum = Minimum;
                maximum = Maximum;
            }
        }

        void ISorted<T>.Clear()
        {
            Clear();
            minimum = default(T);
            maximum = default(T);
        }

        public void Insert(T t)
        {
            ((ISorted<T>)this).Add(t);
        }

        public T ExtractMax()
        {
            // The maximum is read from the tree rather than the cache, then removed through the
            // ISorted path so that the caches are refreshed.
            T max = Maximum;
            ((ISorted<T>)this).Delete(max);
            return max;
        }

        public T Max
        {
            get
            {
                return Maximum;
            }
        }
    }
}
