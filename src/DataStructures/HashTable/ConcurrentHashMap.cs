using System;
using System.Linq;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;

namespace torneTec.BusNavigator.DataStructures.HashTable
{
    /// <summary>
    /// A concurrent hashtable using open adressing to solve collisions.
    /// This hashtable obtains constant average time for Put, Delete and Get.
    /// In the worst case (if all keys have the same hashcode), it obtains linear cost.
    /// </summary>
    /// <typeparam name="K">The key type. Keys may not be null.</typeparam>
    /// <typeparam name="V">The value type. Values may be null.</typeparam>
    public class ConcurrentHashMap<K, V> : IMap<K, V> where K: IEquatable<K>
    {
        /// <summary>
        /// Internal structure to represent an entry inside of the hashmap.
        /// An entry may be empty. This is represented by its occupied member, which shows up, if the slot is occupied by
        /// an entry. If not, all other members must be ignored.
        /// </summary>
        private struct Entry
        {
            public bool occupied;   // represents wether the entry is occupied. only if this is true, an actual entry is present.
            public int hashCode;    // the hashcode of the key. stored to avoid calling hashCode() on key more than once.
            public K key;           // the key that was put in the hashmap using the put method.
            public V value;         // the value for the key.

            /// <summary>
            /// Standard constructor to construct a new entry
            /// </summary>
            /// <param name="key">The given key object. Must not be null.</param>
            /// <param name="value">The given value object. May be null, if V is a reference type.</param>
            /// <param name="hashCode">The pre-computed hashCode of the passed key.</param>
            /// <param name="occupied">Indicates, that the entry is occupied. Must be false, if this entry should be empty.</param>
            public Entry(K key, V value, int hashCode, bool occupied)
            {
                this.occupied = occupied;
                this.key = key;
                this.value = value;
                this.hashCode = hashCode;
            }
        }

        /// <summary>
        /// Stores the current data of the hashmap. This structure is used to provide lock-free reads,
        /// which is achieved by building a novel instance of this structure while having a lock. This instance is then used
        /// to replace the one that was previously there (without locks). This is supposed to replace the old structure by
        /// an atomic write operation on the reference to this being.
        /// </summary>
        private class Data
        {
            public Entry[] entries;

            /// <summary>
            /// The number of entries that can be put in this hashmap before an expansion steo (doubling of the entries array)
            /// is needed.
            /// </summary>
            public int capacity;

            /// <summary>
            /// The actual capacity of the entries array and therefore a prime number greater than {@code capacity}.
            /// </summary>
            public int internalCapacity;

            /// <summary>
            /// The actual number of entries currently contained in the map.
            /// </summary>
            public int entryCount;
            
            /// <summary>
            /// Construct a new instance of the Data structure.
            /// </summary>
            /// <param name="entryCount">Set initial for the new data structure. Must be greater or equal to 0.</param>
            /// <param name="internalCapacity">Set initial for the new data structure. Must be greater than 0 and a prime number.</param>
            /// <param name="capacity">Set initial for the new data structure. Must be greater than 0.</param>
            public Data(int entryCount, int internalCapacity, int capacity)
            {
                this.entryCount = entryCount;
                this.internalCapacity = internalCapacity;
                this.capacity = capacity;
                this.entries = new Entry[internalCapacity];
            }
        }

        /// <summary>
        /// The structure that represents the data of this hashmap. This instance of the structure may be read consistently
        /// at any time.
        /// </summary>
        private Data data;

        /// <summary>
        /// This object is used for locking to achieve concurrency.
        /// </summary>
        private Object writeLock = new Object();

        /// <summary>
        /// Constructs a new concurrent hashmap.
        /// </summary>
        public ConcurrentHashMap()
        {
            // Begins with 256 usable slots at a load factor of 0.5, so the array holds a prime
            // number of at least 512 entries.
            data = new Data(0, PrimeToolHash.GetPrime((int)(Constants.HASHTABLE_INITIAL_CAPACITY / Constants.HASHTABLE_MAX_LOAD_FACTOR)), Constants.HASHTABLE_INITIAL_CAPACITY);
        }

        /// <summary>
        /// Removes a key from the hashmap.
        /// </summary>
        /// <param name="key">The key to remove from the key value store. Must not be null.</param>
        /// <returns>true if the key was removed from the hashmap. false if the key was not contained</returns>
        public bool Remove(K key)
        {
            // Writers are serialized by writeLock; readers do not take it and read whichever Data
            // reference they loaded.
            lock (writeLock)
            {
                // see if th mapping can be removed; a copy is changed, so lock-free readers keep
                // the live array with its probe chains intact
                Entry[] entries = (Entry[])data.entries.Clone();
                if (RemoveInternal(entries, data.internalCapacity, key))
                {
                    // decrement the number of entries in the hashmap
                    --data.entryCount;

                    // rebuild the table, so that probe sequences stay intact after the removal
                    if (data.entryCount <= data.capacity)
                    {
                        // find new capacity, shrink only if the hashmap is too big for the actual number of entries
                        int capacity = (data.capacity > Constants.HASHTABLE_INITIAL_CAPACITY && data.entryCount <= data.capacity / 2) ? data.capacity / 2 : data.capacity;
                        int internalCapacity = PrimeToolHash.GetPrime((int)(capacity / Constants.HASHTABLE_MAX_LOAD_FACTOR));

                        // allocate new entries array
                        // The rebuild goes into a separate array, so concurrent readers never see
                        // a half-filled table.
                        Data newData = new Data(data.entryCount, internalCapacity, capacity);

                        // copy all the values from the old list (only the occupied ones) into the new list
                        foreach (Entry entry in entries)
                        {
                            if (entry.occupied)
                            {
                                // The return value is not used because no key occurs twice in the
                                // old table.
                                AddInternal(newData.entries, internalCapacity, entry.key, entry.value);
                            }
                        }

                        // publish the new version of the data structure at once
                        data = newData;
                    }

                    // indicate that the removal was successfull
                    return true;
                }
                else
                {
                    // otherwise, indicate that the removal failed
                    return false;
                }
            }
        }

        /// <summary>
        /// This method removes a key from the passed entry array. The second parameter indicates the
        /// internal capacity (the length of entries). It may not be the length of entries.
        /// </summary>
        /// <param name="entries">The array of entries to remove the key from.</param>
        /// <param name="internalCapacity">Defines internally managed capacity. Must be a prime number and not be the length of entries.</param>
        /// <param name="key">The key to remove. Must not be null.</param>
        /// <returns>true if the key was found and removed, false otherwise.</returns>
        private static bool RemoveInternal(Entry[] entries, int internalCapacity, K key)
        {
            // compute hashcode
            int hashCode = key.GetHashCode();
            int index;
            if(TryGetIndex(entries, hashCode, internalCapacity, key, out index))
            {
                // Remove passes a copy of the live array, so concurrent readers never meet the
                // freed slot; the rebuild from the copy restores the probe chains.
                entries[index].occupied = false;
                return true;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Puts a new mapping of the given parameters into the hashmap.
        /// </summary>
        /// <param name="key">The key for the mapping to add. The key may not be null.</param>
        /// <param name="value">The value for the mapping to add. The value may be null.</param>
        public void Put(K key, V value)
        {
            lock (writeLock)
            {
                // try to put the value into the current data structure
                if (AddInternal(data.entries, data.internalCapacity, key, value))
                {
                    // if one entry has been added, increment the entry count.
                    ++data.entryCount;

                    // if we have used up all the capacity, create a bigger data structure.
                    if (data.entryCount > data.capacity)
                    {
                        // find new capacity
                        int internalCapacity = PrimeToolHash.GetPrime((int)(data.capacity * 2.0f / Constants.HASHTABLE_MAX_LOAD_FACTOR));
                        int capacity = data.capacity * 2;

                        // allocate new entries array
                        Data newData = new Data(data.entryCount, internalCapacity, capacity);

                        // copy all the values from the old list (only the occupied ones) into the new list
                        foreach (Entry entry in data.entries)
                        {
                            if (entry.occupied)
                            {
                                AddInternal(newData.entries, internalCapacity, entry.key, entry.value);
                            }
                        }

                        // publish the new version of the data structure at once
                        data = newData;
                    }
                }
            }
        }

        /// <summary>
        /// Puts a mapping into the passed entry array. Returns true if a new entry was added and
        /// false if the value of an existing entry was overwritten.
        /// </summary>
        /// <param name="entries">The entry array to insert the mapping in.</param>
        /// <param name="internalCapacity">The internal capacity (not the actual length of entries) of the entries array.</param>
        /// <param name="key">The key to add to the enryies array.</param>
        /// <param name="value">Value to add</param>
        private static bool AddInternal(Entry[] entries, int internalCapacity, K key, V value)
        {
            // compute hashcode
            int hashCode = key.GetHashCode();
            int index;

            if (TryGetIndex(entries, hashCode, internalCapacity, key, out index))
            {
                // if index was found, the value can be overwritten without resizing.
                entries[index].value = value;
                return false;
            }
            else
            {
                // otherwise insert the value and indicate, that the value was added; the flag is
                // written last and with release order, so a lock-free reader sees a whole entry
                entries[index] = new Entry(key, value, hashCode, false);
                System.Threading.Volatile.Write(ref entries[index].occupied, true);
                return true;
            }
        }

        /// <summary>
        /// Empties the hashmap.
        /// </summary>
        public void Clear()
        {
            lock (writeLock)
            {
                // replace with a new empty structure
                data = new Data(0, PrimeToolHash.GetPrime((int)(Constants.HASHTABLE_INITIAL_CAPACITY / Constants.HASHTABLE_MAX_LOAD_FACTOR)), Constants.HASHTABLE_INITIAL_CAPACITY);
            }
        }

        /// <summary>
        /// This method allows to obtain a value object from its key object. If no mapping with the given key is present, an exception is thrown.
        /// 
        /// N.B.: Do NOT use this method for checks on wheter a mapping exists. In order to check this, use TryGet instead!
        /// </summary>
        public V this[K key]
        {
            get
            {
                V value;
                if(this.TryGet(key, out value))
                {
                    return value;
                }
                else
                {
                    // An absent key throws rather than returning default(V).
                    throw new ArgumentOutOfRangeException("key not in hash map");
                }
            }
            set
            {
                Put(key, value);
            }
        }

        /// <summary>
        /// This method obtains the index of the entry for a given key (to check if a mapping exists and get the value), but it
        /// does not return the value.
        /// </summary>
        /// <param name="entries">The entries array of the data structure. This method must be passed the data structure from the variable data once.</param>
        /// <param name="hashCode">The hashcode of the key to search for. Only the hashcode is passed to prevent the need of more than one
        /// invokation of the hashcode method of the key.</param>
        /// <param name="internalCapacity">The internal capacity of the data structure. This tells us, of how many entries the array is intended to hold. 
        /// The length of entries may be greater than the internal capacity, because of limited expansion steps.</param>
        /// <param name="key">The key to see if the mapping is present in the hashmap.</param>
        /// <param name="index">Passes the index of the found entry. If this method returns false, it passes the index, where the key should be stored,
        /// if it is to be put into the map.</param>
        /// <returns>true if a mapping with the given key has been found. In this case, the index output-variable passes the actual index, where the 
        /// entry is located. false if not entry for the given key has been found. The index output variable passes the index, where the entry can be
        /// inserted, if it were to be inserted.</returns>
        private static bool TryGetIndex(Entry[] entries, int hashCode, int internalCapacity, K key, out int index)
        {
            // default search index: H(C) mod capacity
            int searchIdx = hashCode % internalCapacity;
            if (searchIdx < 0)
            {
                searchIdx += internalCapacity;
            }

            // compute secondary hash: H'(C) = 1 + (H(C) mod (capacity - 2))
            int h2 = 1 + hashCode % (internalCapacity - 2);
            h2 = (h2 == 0) ? 1 : h2;

            // compare entry directly at the index
            Entry entry = entries[searchIdx];
            // The loop ends only at an unoccupied slot, so the table must never be full; a load
            // factor of 0.5 keeps free slots.
            while (entry.occupied)
            {
                // first, compare hash codes. string hashcodes are cached once evaluated and should therefore be fast.
                if (hashCode == entry.hashCode)
                {
                    // if same hashcodes, compare keys using .equals()
                    if (entry.key.Equals(key))
                    {
                        // if they are both the same, we found the given key
                        index = searchIdx;
                        return true;
                    }
                }

                // advance the index
                searchIdx -= h2;

                // fix the index, if it is out of bounds
                if (searchIdx < 0)
                {
                    searchIdx += internalCapacity;
                }
                else if (searchIdx >= internalCapacity)
                {
                    searchIdx -= internalCapacity;
                }

                // get next entry in slot
                entry = entries[searchIdx];
            }

            // report over absence of an entry, but pass the index, where it could be inserted.
            index = searchIdx;
            return false;
        }

        /// <summary>
        /// Obtains the value for a given key. If the key is part of the hashmap, the corresponding value is passed out.
        /// </summary>
        /// <param name="key">The key to get the value for.</param>
        /// <param name="value">If the key is found in the hashmap, the output variable is set to the corresponding value.</param>
        /// <returns>Whether the hashmap contains the given key.</returns>
        public bool TryGet(K key, out V value)
        {
            // store reference to data structure locally for lock free operation
            Data data = this.data;

            // compute hashcode
            int hashCode = key.GetHashCode();
            int index;

            if(TryGetIndex(data.entries, hashCode, data.internalCapacity, key, out index))
            {
                // if the index has been found, obtain the corresponding value
                value = data.entries[index].value;
                return true;
            }
            else
            {
                // no such value, output the default value for the value type V and indicate the absence of that key.
                value = default(V);
                return false;
            }
            
        }

        /// <summary>
        /// Indicate wheter a hashmap contains a certain key.
        /// </summary>
        /// <param name="key">The key to check for.</param>
        /// <returns>true if the passed key is a key from the key-value relation in the hashmap</returns>
        public bool Contains(K key)
        {
            V value;
            return TryGet(key, out value);
        }

        /// <summary>
        /// The number of elements (key-value-mappings) currently in the hashmap.
        /// </summary>
        public int Count
        {
            get
            {
                // This reads the current version without a lock, so it may be out of date while a
                // write is in progress.
                return data.entryCount;
            }
        }
    }

}
