using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    /// <summary>
    /// Optimized by JIT case for where T is IComparable.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ArrayComparableIndirectComparer<T> : IIndirectComparer, IComparer<int>
        where T : IComparable
    {
        private T[][] index;

        public void Initialize(T[][] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        /// <summary>
        /// Compares the indirected values on index x and y elementwise.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>Result of first difference or smallest array length if all values are equal.</returns>
        /// <remarks>
        /// Exploits that IComparable is an interface to avoid boxing for the non-generic interface.
        /// </remarks>
        public int Compare(int x, int y)
        {
            var a = index[x];
            var b = index[y];

            // Null arrays sort last. Two nulls compare equal without a tie-break on index.
            if (a == null)
            {
                if (b == null)
                    return 0;

                // null sorts after a non-null array
                return 1;
            }
            if (b == null)
            {
                // non-null array sorts before null
                return -1;
            }

            // Arrays are compared lexicographically. For example, [1,2] sorts before [1,3], and
            // [1] sorts before [1,0].
            var shortestLength = Math.Min(a.Length, b.Length);
            for (int i = 0; i < shortestLength; i++)
            {
                // Until shortest length return first mismatch.
                var result = a[i].CompareTo(b[i]);
                if (result != 0)
                    return result;
            }

            // Shortest length is equal, return result of length compare
            // to allow sorting shorter elements first.
            var lengthResult = a.Length - b.Length;
            if (lengthResult != 0)
                return lengthResult;
            
            // stabilize sorting by comparing index offset (instead of all array elements)
            return x - y;
        }

        public object Data
        {
            set { index = (T[][])value; }
        }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new InverseArrayComparableIndirectComparer<T>();
                res.Data = index;
                return res;
            }
        }

        public void Accept(IIndirectComparerVisitor visitor)
        {
            visitor.Visit<T>(this);
        }

        #endregion
    }
}
