/*
 * Keeps a map from keys to values in a single array, using open addressing with double hashing,
 * without any locking. Add places keys through AddInternal and grows the array when the entry
 * count passes the logical capacity. TryGetValue walks the same probe sequence to find a key. All
 * state lives in plain fields, so callers must keep concurrent use away from it themselves.
 */
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.DataStructures.Common;

namespace torneTec.BusNavigator.DataStructures.HashTable
{
    public class HashTable<K, V> where K : System.IEquatable<K>, IHashable
    {

        struct Entry
        {
            /// <summary>
            /// Stays false in a default struct, so a freshly allocated array reads as all empty and
            /// any probe stops there.
            /// </summary>
            public bool occupied;
            public int hashCode;
            public K key;
            public V value;

            public Entry(K key, V value, int hashCode)
            {
                occupied = true;
                this.key = key;
                this.value = value;
                this.hashCode = hashCode;
            }
        }


        private Entry[] entries;
        /// <summary>
        /// Number of entries allowed before growth, separate from internalCapacity, the length of
        /// the entries array.
        /// </summary>
        private int capacity;
        private int internalCapacity;
        private int entryCount;

        public HashTable()
        {
            internalCapacity = PrimeToolHash.GetPrime(512);
            entries = new Entry[internalCapacity];
            capacity = Constants.HASHTABLE_INITIAL_CAPACITY;
            entryCount = 0;
        }

        /// <summary>
        /// Drops all entries by allocating a new array at the starting size, rather than wiping the
        /// existing one.
        /// </summary>
        public void Clear()
        {
            internalCapacity = PrimeToolHash.GetPrime(512);
            entries = new Entry[internalCapacity];
            capacity = Constants.HASHTABLE_INITIAL_CAPACITY;
            entryCount = 0;
        }

        public V this[K key]
        {
            set
            {
                // Goes through Add, which gives an existing key the new value.
                Add(key, value);
            }
        }

        /// <summary>
        /// Only new keys are counted. If a key is already present, AddInternal overwrites its value
        /// and returns false, and the count stays the same.
        /// </summary>
        public void Add(K key, V value)
        {
            if (AddInternal(key, value))
            {
                entryCount++;
                if (entryCount > capacity)
                {
                    Entry[] old = entries;
                    // For example, with capacity 100 and a maximum load factor of 0.5, the new
                    // length comes from GetPrime(400), and the logical capacity becomes 200.
                    internalCapacity = PrimeToolHash.GetPrime((int)(capacity * 2.0f / Constants.HASHTABLE_MAX_LOAD_FACTOR));
                    
                    // entries and internalCapacity must both point to the new array before
                    // reinsertion, because AddInternal reads these fields.
                    entries = new Entry[internalCapacity];
                    capacity *= 2;
                    foreach (Entry entry in old)
                    {
                        if (entry.occupied)
                        {
                            // Old keys are all distinct, so each reinsertion takes a fresh slot.
                            // entryCount is already correct and is not changed here.
                            AddInternal(entry.key, entry.value);
                        }
                    }
                }
            }
        }
        private bool AddInternal(K key, V value)
        {
            int hash = key.GetHashCode();
            int index = hash % internalCapacity;
            // The remainder's magnitude is below internalCapacity, so a single addition brings a
            // negative index into range.
            if (index < 0)
            {
                index += internalCapacity;
            }
            // A negative hash can make the step zero or negative. Zero becomes 1, and a negative
            // step walks forward through the array, which is why the upper wrap is also handled.
            int step = 1 + (hash % (internalCapacity - 2));
            step = (step == 0) ? 1 : step;

            Entry entry = entries[index];

            while (entry.occupied)
            {
                if (entry.hashCode == hash && entry.key.Equals(key))
                {
                    // Duplicate key: only the value is written and Add does not count it.
                    entries[index].value = value;
                    return false;
                }

                index -= step;
                if (index < 0)
                {
                    index = index + internalCapacity;
                }
                else if (index >= internalCapacity)
                {
                    index = index - internalCapacity;
                }
                entry = entries[index];
            }
            entries[index] = new Entry(key, value, hash);
            return true;
        }

        /// <summary>
        /// Walks the same probe sequence as AddInternal. It stops at the key or at the first empty
        /// slot, and in that case returns default(V).
        /// </summary>
        public bool TryGetValue(K key, out V value)
        {
            int hash = key.GetHashCode();
            int index = (hash % internalCapacity);
            if (index < 0)
            {
                index += internalCapacity;
            }

            int step = 1 + (hash % (internalCapacity - 2));
            step = (step == 0) ? 1 : step;

            Entry entry = entries[index];

            while (entry.occupied)
            {
                if (hash == entry.hashCode && entry.key.Equals(key))
                {
                    value = entry.value;
                    return true;
                }

                index -= step;

                if (index < 0)
                {
                    index = index + internalCapacity;
                }
                else if (index >= internalCapacity)
                {
                    index = index - internalCapacity;
                }
                entry = entries[index];

            }
            value = default(V);
            return false;
        }
    }
}
