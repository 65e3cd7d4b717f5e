/*
 * Gives the descending counterpart of GenericComparableIndirectComparer: positions are ordered by
 * their array values with the operands swapped, so larger values come first. The array must be set
 * through Initialize or Data before Compare runs, and Inverse returns the ascending comparer over
 * the same array.
 */
using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public partial class GenericInverseComparableIndirectComparer<T> : IIndirectComparer, IComparer<int>
        where T : IComparable<T>

    {
        private T[] index;

        public void Initialize(T[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        public int Compare(int x, int y)
        {
            // Swapping operands reverses the order: value 5 at x and 9 at y give 9.CompareTo(5) >
            // 0, so x sorts after y.
            int cmpResult = index[y].CompareTo(index[x]);
            if (cmpResult != 0)
                return cmpResult;

            // Ties are broken by descending row index, the inverse of the ascending order.
            return y - x;
        }
        
        public object Data
        {
            set { index = (T[])value; }
        }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new GenericComparableIndirectComparer<T>();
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
