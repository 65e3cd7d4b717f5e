using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public class Int64IndirectComparer
    {
        private Int64[] index;

        public void Initialize(Int64[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        /// <summary>
        /// Stabled IIndirectComparer.Compare on Int64 columns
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
            // Compared rather than subtracted: a difference overflows for values of opposite sign
            // and large magnitude.
            var cmpResult = index[x].CompareTo(index[y]);
            if (cmpResult != 0)
                return cmpResult;

            // Equal values fall back to row order.
            return x - y;
        }

        public object Data { set { index = (Int64[])value; } }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new InverseComparableIndirectComparer<Int64>();
                res.Data = index;
                return res;
            }
        }

        #endregion
    }
}
