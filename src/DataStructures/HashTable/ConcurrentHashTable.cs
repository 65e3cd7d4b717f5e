/*
 * Keeps a map from keys to values in a single array, using open addressing with double hashing.
 * Writers serialize on writeLock and change the array in place. When the table grows, they build a
 * new Data and swap the reference in one assignment. Readers take no lock: TryGetValue reads the
 * data reference once and probes that snapshot. Each slot's occupied flag is set last, so a reader
 * only matches a slot after its key and value are written.
 */
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.DataStructures.Common;

namespace torneTec.BusNavigator.DataStructures.HashTable
{
    public class ConcurrentHashTable<K, V> where K : System.IEquatable<K>, IHashable
    {
        /// <summary>
        /// Slot of the probe array. The default value (occupied false) marks an empty slot, and
        /// that empty slot is what ends a probe.
        /// </summary>
        struct Entry
        {
            public bool occupied;
            /// <summary>
            /// Cached hash, compared first so that Equals runs only for probable matches.
            /// </summary>
            public int hashCode;
            public K key;
            public V value;

            public Entry(K key, V value, int hashCode, bool occupied)
            {
                this.occupied = occupied;
                this.key = key;
                this.value = value;
                this.hashCode = hashCode;
            }
        }

        /// <summary>
        /// Bundles the array with its sizes, so a reader that copies one reference sees an array
        /// and an internalCapacity that belong together.
        /// </summary>
        class Data
        {
            public Entry[] entries;
            /// <summary>
            /// Logical limit on entries before growth. It is not the array length, which is
            /// internalCapacity.
            /// </summary>
            public int capacity;
            public int internalCapacity;
            public int entryCount;

            public Data(int entryCount, int internalCapacity, int capacity)
            {
                this.entryCount = entryCount;
                this.internalCapacity = internalCapacity;
                this.capacity = capacity;
                this.entries = new Entry[internalCapacity];
            }
        }

        /// <summary>
        /// Replaced as a whole on growth and on Clear. It is never resized in place.
        /// </summary>
        private Data data;

        private object writeLock = new object();

        public ConcurrentHashTable()
        {
            data = new Data(0, PrimeToolHash.GetPrime(512), Constants.HASHTABLE_INITIAL_CAPACITY);
        }

        public void Add(K key, V value)
        {
            lock(writeLock)
            {
                // A key already present only gets the new value and is not counted again.
                if (!AddInternal(data.entries, data.internalCapacity, key, value))
                {
                    return;
                }
                data.entryCount++;
                if (data.entryCount > data.capacity)
                {
                    Entry[] old = data.entries;
                    // The new array length comes from twice the logical capacity divided by the
                    // maximum load factor. With capacity 100 and a load factor of 0.5, GetPrime
                    // receives 400.
                    int internalCapacity = PrimeToolHash.GetPrime((int)(data.capacity * 2.0f / Constants.HASHTABLE_MAX_LOAD_FACTOR));
                    int capacity = data.capacity * 2;

                    // The new structure is filled completely before it is published at the next
                    // assignment, so readers never probe a half-copied table.
                    Data newStructure = new Data(data.entryCount, internalCapacity, capacity);

                    foreach (Entry entry in old)
                    {
                        if (entry.occupied)
                        {
                            AddInternal(newStructure.entries, internalCapacity, entry.key, entry.value);
                        }
                    }
                    data = newStructure;
                }
            }
        }

        /// <summary>
        /// Probes from hash mod internalCapacity, stepping backwards by a second hash. It returns
        /// true only when the key takes a new slot. The loop stops only at an unoccupied slot, so
        /// it relies on the array never being full.
        /// </summary>
        private static bool AddInternal(Entry[] entries, int internalCapacity, K key, V value)
        {
            int hash = key.GetHashCode();
            int index = hash % internalCapacity;
            // C# % keeps the sign of the hash, so a negative hash gives a negative remainder. That
            // remainder needs moving back into range.
            while (index < 0)
            {
                index += internalCapacity;
            }

            // For a negative hash the step can be zero or negative. Zero becomes 1, and a negative
            // step moves the index forward, which is why the upper bound is checked too.
            int step = 1 + (hash % (internalCapacity - 2));
            step = (step == 0) ? 1 : step;

            Entry entry = entries[index];

            while (entry.occupied)
            {
                if (hash == entry.hashCode && entry.key.Equals(key))
                {
                    entries[index].value = value;
                    return false;
                }

                // Example with internalCapacity 11 and hash -5: the start is -5+11=6 and the step
                // is 1+(-5)=-4. The probes go 6, 10, then 14-11=3.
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
            // Key, value and hash are written while the slot is still unoccupied, and it is
            // flagged occupied only afterwards, with release order.
            entries[index] = new Entry(key, value, hash, false);
            System.Threading.Volatile.Write(ref entries[index].occupied, true);
            return true;
        }

        /// <summary>
        /// Readers still holding the old Data keep seeing the old contents. The old object is never
        /// emptied.
        /// </summary>
        public void Clear()
        {
            lock(writeLock)
            {
                data = new Data(0, PrimeToolHash.GetPrime(512), Constants.HASHTABLE_INITIAL_CAPACITY);
            }
        }

        /// <summary>
        /// The indexer has only a setter, so reads go through TryGetValue.
        /// </summary>
        public V this[K key]
        {
            set
            {
                Add(key, value);
            }
        }

        public bool TryGetValue(K key, out V value)
        {
            int hash = key.GetHashCode();
            // Reads the field once, so the whole probe uses one array and length even if Add swaps
            // in a resized structure meanwhile.
            var currentData = data;
            int index = (hash % currentData.internalCapacity);
            while (index < 0)
            {
                index += currentData.internalCapacity;
            }

            int step = 1 + (hash % (currentData.internalCapacity - 2));
            step = (step == 0) ? 1 : step;

            // Copies the slot into a local, so the flag, hash, key and value are checked on that
            // local copy.
            Entry entry = currentData.entries[index];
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
                    index = index + currentData.internalCapacity;
                }
                else if (index >= currentData.internalCapacity)
                {
                    index = index - currentData.internalCapacity;
                }
                entry = currentData.entries[index];
            }
            value = default(V);
            return false;
        }
    }
}
