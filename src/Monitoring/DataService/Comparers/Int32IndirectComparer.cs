using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public class Int32IndirectComparer
    {
        private Int32[] index;

        public void Initialize(Int32[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        /// <summary>
        /// Stabled IIndirectComparer.Compare on Int32 columns
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        /// <remarks>
        /// Use this method when the column is typed at compile time. This is 
        /// faster than one emitted to be type-safe.
        /// </remarks>
        public int Compare(int x, int y)
        {
            // Compared rather than subtracted: a difference overflows for values far apart. For
            // example, int.MaxValue - (-1) wraps to a negative number.
            int cmpResult = index[x].CompareTo(index[y]);
            if (cmpResult != 0)
                return cmpResult;

            // Ties are broken by row index to make the sort stable.
            return x - y;
        }

        public object Data { set { index = (Int32[])value; } }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new InverseComparableIndirectComparer<Int32>();
                res.Data = index;
                return res;
            }
        }

        #endregion
    }
}
