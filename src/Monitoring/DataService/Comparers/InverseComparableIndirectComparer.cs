/*
 * Orders positions by descending array value through the non-generic IComparable.CompareTo, with
 * ties put in descending position order. The array comes from Initialize or Data and must be set
 * before Compare is called. Inverse hands the same array to ComparableIndirectComparer for the
 * ascending order.
 */
using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    public partial class InverseComparableIndirectComparer<T> : IIndirectComparer, IComparer<int>
        where T : IComparable

    {
        private T[] index;

        public void Initialize(T[] index)
        {
            this.index = index;
        }

        #region Implementation of IIndirectComparer

        public int Compare(int x, int y)
        {
            int cmpResult = index[y].CompareTo(index[x]);
            if (cmpResult != 0)
                return cmpResult;

            // Ties are broken by descending row index, the inverse of the ascending order.
            return y - x;
        }

        public object Data
        {
            // A value that is not a T[] makes this cast throw InvalidCastException, and the field
            // keeps its old array.
            set { index = (T[])value; }
        }

        public IComparer<int> Inverse
        {
            get
            {
                var res = new ComparableIndirectComparer<T>();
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
