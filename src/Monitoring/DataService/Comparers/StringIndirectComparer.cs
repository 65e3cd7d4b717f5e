/*
 * Sorts integer positions by the strings they select from an array, in ascending ordinal order,
 * with equal strings kept in position order. The array must be set through Initialize or Data
 * before Compare runs, and Inverse returns the descending comparer over the same array.
 */
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public class StringIndirectComparer : IIndirectComparer, IComparer<int>
    {
        private string[] index;

        public void Initialize(string[] index)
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
        public int Compare(int x, int y)
        {
            // Ordinal comparison uses UTF-16 code units with no culture rules, so "Z" (90) sorts
            // before "a" (97), and a null string sorts before any non-null string.
            int cmpRes = string.CompareOrdinal(index[x], index[y]);
            if (cmpRes != 0)
                return cmpRes;
            // Stable sorting for equal strings.
            return x - y;
        }

        public object Data { set { index = (string[])value; } }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new InverseStringIndirectComparer();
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
