using System.Collections.Generic;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
    /// <summary>
    /// Orders row indices by their own value, ignoring any data, which gives the insertion order.
    /// </summary>
    public class NaturalIndirectComparer : IIndirectComparer, IComparer<int>
    {
        #region Implementation of IIndirectComparer

        /// <summary>
        /// See if x index is smaller than y index.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(int x, int y)
        {
            return x - y;
        }

        /// <summary>
        /// This comparer needs no data, so assignments are ignored.
        /// </summary>
        public object Data { set { /* IGNORED */ } }

        public IComparer<int> Inverse
        {
            get { return new InverseNaturalIndirectComparer(); }
        }

        public void Accept(IIndirectComparerVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
