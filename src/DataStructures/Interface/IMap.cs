/*
 * Key-to-value map with put, indexer and TryGet lookup, removal, membership test, clearing and
 * Count.
 */
using System;

namespace torneTec.BusNavigator.DataStructures.Interface
{
    public interface IMap<K, V>
    {
        void Clear();
        void Put(K key, V value);
        Boolean Contains(K key);
        Boolean Remove(K key);
        Boolean TryGet(K key, out V value);
        V this[K key] { get; set; }
        Int32 Count { get; }
    }
}
