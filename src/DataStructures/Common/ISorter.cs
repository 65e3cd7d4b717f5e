/*
 * Sorts an array with an IComparer, in whole or over start and length, optionally moving a
 * parallel values array along with the keys; Check takes an array and comparer.
 */
using System.Collections.Generic;

namespace torneTec.BusNavigator.DataStructures.Common
{
    public interface ISorter
    {
        void Sort<T>(T[] values, IComparer<T> c);
        void Sort<K,V>(K[] keys, V[] values, IComparer<K> c);

        void Sort<T>(T[] values, int start, int length, IComparer<T> c);
        void Sort<K, V>(K[] keys, V[] values, int start, int length, IComparer<K> c);

        void Check<T>(T[] values, IComparer<T> c);
    }
}
