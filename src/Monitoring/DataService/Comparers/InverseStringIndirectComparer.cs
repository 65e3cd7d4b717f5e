using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    /// <summary>
    /// Sorts row indices by the strings at those indices, in descending ordinal order.
    /// </summary>
    public class InverseStringIndirectComparer : IIndirectComparer, IComparer<int>
    {
        private string[] index;

        public void Initialize(string[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        /// <summary>
        /// Compares the indirected values on index x and y.
        /// /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(int x, int y)
        {
            // The arguments are swapped relative to StringIndirectComparer, which reverses the
            // order.
            int cmpRes = string.CompareOrdinal(index[y], index[x]);
            if (cmpRes != 0)
                return cmpRes;
            // Stable sorting, else array.sort will swap elements randomly
            // for equal strings.
            return y - x;
        }

        public object Data { set { index = (string[])value; } }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new StringIndirectComparer();
                res.Data = index;
                return res;
            }
        }

        public void Accept(IIndirectComparerVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
