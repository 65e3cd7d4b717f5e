/*
 * Comparers for ints in ascending and descending order, for any IComparable type, and for
 * order-statistic values. The last compares only the wrapped Value, so a tree sorts by its payload
 * and ignores the size fields. The two static instances hold no state and can be shared.
 */
using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.DataStructures.Common
{
    public class Comparers
    {
        public static readonly IComparer<int> INT_COMPARER = new IntComparer();
        public static readonly IComparer<int> INVERSE_INT_COMPARER = new InverseIntComparer();
        
        public Comparers()
        {
        }

        /// <summary>
        /// CompareTo and not x - y, which overflows for values far apart, e.g. int.MinValue
        /// against 1, and then gives the wrong sign.
        /// </summary>
        public class IntComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                return x.CompareTo(y);
            }
        }
    
        /// <summary>
        /// Orders by the type's own CompareTo, which is called on x, so for reference types x must
        /// not be null.
        /// </summary>
        public class ComparableComparer<T> : IComparer<T>
            where T : IComparable<T>
        {
            public int Compare(T x, T y)
            {
                return x.CompareTo(y);
            }
        }
    
        /// <summary>
        /// Reversed order, by CompareTo for the same reason as IntComparer.
        /// </summary>
        public class InverseIntComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                return y.CompareTo(x);
            }
        }

        /// <summary>
        /// Adapts a comparer of T to the tree's node values. Two values with equal payloads compare
        /// equal whatever their cardinalities, so searches can probe with both cardinalities set to
        /// zero.
        /// </summary>
        internal class NestedComparer<T> : IComparer<OrderStatisticTree.OrderStatisticValue<T>>
        {
            private IComparer<T> internalComparer;

            public NestedComparer(IComparer<T> internalComparer)
            {
                this.internalComparer = internalComparer;
            }

            public IComparer<T> InternalComparer
            {
                get
                {
                    return internalComparer;
                }
            }

            #region IComparer<OrderStatisticValue<T>> Members

            public int Compare(OrderStatisticTree.OrderStatisticValue<T> x, OrderStatisticTree.OrderStatisticValue<T> y)
            {
                // Only the payloads reach the inner comparer; for example, values with local sizes
                // 3 and 7 but equal payloads return 0.
                return this.internalComparer.Compare(x.Value, y.Value);
            }

            #endregion
        }
    }
}
