/*
 * Sorts integer positions by the values they select from an array through
 * IComparable<T>.CompareTo, so positions can be ordered by column values without moving those
 * values. The array must be set through Initialize or Data before Compare runs, and Inverse gives
 * the descending comparer over the same array reference.
 */
using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    /// <summary>
    /// Optimized by JIT case for where T is IComparable<T>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public partial class GenericComparableIndirectComparer<T> : IIndirectComparer, IComparer<int>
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
            int cmpResult = index[x].CompareTo(index[y]);
            if (cmpResult != 0)
                return cmpResult;

            // Equal values fall back to position order: positions 3 and 7 give 3 - 7 = -4, so the
            // lower position stays first and the order is stable.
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
                var res = new GenericInverseComparableIndirectComparer<T>();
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
