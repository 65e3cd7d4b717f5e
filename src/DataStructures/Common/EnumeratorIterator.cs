using System.Collections.Generic;

namespace torneTec.BusNavigator.DataStructures.Common
{
    /// <summary>
    /// IIterator over an IEnumerator. HasNext moves the enumerator ahead once and may be read
    /// again; Next hands out that element.
    /// </summary>
    public class EnumeratorIterator<T> : IIterator<T>
    {
        private readonly IEnumerator<T> enumerator;
        private bool peeked;
        private bool hasNext;

        public EnumeratorIterator(IEnumerator<T> enumerator)
        {
            this.enumerator = enumerator;
        }

        public bool HasNext
        {
            get
            {
                if (!peeked)
                {
                    hasNext = enumerator.MoveNext();
                    peeked = true;
                }
                return hasNext;
            }
        }

        public T Next
        {
            get
            {
                if (!peeked)
                {
                    enumerator.MoveNext();
                }
                peeked = false;
                return enumerator.Current;
            }
        }
    }
}
