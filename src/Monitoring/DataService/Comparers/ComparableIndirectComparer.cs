using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    /// <summary>
    /// Optimized by JIT case for where T is IComparable.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ComparableIndirectComparer<T> : IIndirectComparer, IComparer<int>
        where T : IComparable
    {
        private T[] index;

        public void Initialize(T[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        /// <summary>
        /// Compares the indirected values on index x and y.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        /// <remarks>
        /// Exploits that IComparable is an interface to avoid boxing for the non-generic interface.
        /// </remarks>
        public int Compare(int x, int y)
        {
            int cmpResult = index[x].CompareTo(index[y]);
            if (cmpResult != 0)
                return cmpResult;

            // Ties are broken by row index to make the sort stable.
            return x - y;
        }

        public object Data
        {
            set { index = (T[])value; }
        }

        public IComparer<int> Inverse
        {
            get
            {
                // The inverse wraps the same array and does not copy it.
                var res = new InverseComparableIndirectComparer<T>();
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
