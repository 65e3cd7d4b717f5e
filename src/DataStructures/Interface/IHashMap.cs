/*
 * Declares a dictionary-style contract: adding, reading, writing and removing by key, membership
 * tests, key and value enumeration, a count, and a SyncRoot object for callers that coordinate
 * access.
 */
using System.Collections.Generic;

namespace torneTec.BusNavigator.DataStructures.Interface
{
    public interface IHashMap<TKey, TValue>
    {
        void Clear();
        void Add(TKey key, TValue value);
        bool Contains(TKey key);

        bool ContainsKey(TKey key);

        bool ContainsValue(TValue value);

        void Remove(TKey key);

        TValue this[TKey key] { get; set; }

        IEnumerable<TKey> Keys { get; }

        IEnumerable<TValue> Values { get; }

        object SyncRoot { get; }

        int Count { get; }
    }
}
