using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public class UInt64IndirectComparer
    {
        private UInt64[] index;

        public void Initialize(UInt64[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        /// <summary>
        /// Stabled IIndirectComparer.Compare on UInt64 columns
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
            var vx = index[x];
            var vy = index[y];
            // UInt64 values are compared explicitly, because a difference would not fit in an int.
            if (vx < vy)
            {
                return -1;
            }
            else if (vx > vy)
            {
                return 1;
            }
            // Equal values fall back to row order, so the sort is stable.
            return x - y;
        }

        public object Data { set { index = (UInt64[])value; } }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new InverseComparableIndirectComparer<UInt64>();
                res.Data = index;
                return res;
            }
        }

        #endregion
    }
}
