using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public class UInt32IndirectComparer
    {
        private uint[] index;

        public void Initialize(uint[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        /// <summary>
        /// Stabled IIndirectComparer.Compare on UInt32 columns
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
            // Explicit comparisons are needed because unsigned subtraction wraps around. For
            // example, 1u - 2u is 4294967295.
            var vx = index[x];
            var vy = index[y];
            if (vx < vy)
            {
                return -1;
            }
            else if (vx > vy)
            {
                return 1;
            }
            // Ties are broken by index for stability.
            return x - y;
        }

        public object Data { set { index = (uint[])value; } }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new InverseComparableIndirectComparer<uint>();
                res.Data = index;
                return res;
            }
        }

        #endregion
    }
}
