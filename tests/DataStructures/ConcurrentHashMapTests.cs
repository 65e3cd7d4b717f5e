/*
 * Checks ConcurrentHashMap: put, overwrite, remove and clear across many keys, lookups of present
 * keys during concurrent growth, and a lookup made while a removal rehashes colliding keys. The
 * last test uses a key type whose hash code runs a one-shot hook, so the lookup happens in the
 * middle of the removal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using torneTec.BusNavigator.DataStructures.HashTable;
using Xunit;

namespace Tests.DataStructures
{
    public class ConcurrentHashMapTests
    {
        [Fact]
        public void PutGetOverwriteAndRemoveAcrossResizes()
        {
            var map = new ConcurrentHashMap<int, string>();
            // Two thousand keys, negative ones included, make the map grow several times.
            for (int k = -1000; k < 1000; k++)
            {
                map.Put(k, "v" + k);
            }
            // The indexer set overwrites an existing key, so Count stays 2000.
            map[5] = "five";

            Assert.Equal(2000, map.Count);
            Assert.Equal("five", map[5]);
            Assert.Equal("v-999", map[-999]);

            for (int k = -1000; k < 900; k++)
            {
                Assert.True(map.Remove(k));
            }
            // 0 was already removed in the loop, so a second removal reports false.
            Assert.False(map.Remove(0));
            Assert.Equal(100, map.Count);
            Assert.False(map.Contains(0));
            Assert.True(Enumerable.Range(900, 100).All(k => map[k] == "v" + k));
            // The indexer get throws for a missing key, unlike TryGet.
            Assert.Throws<ArgumentOutOfRangeException>(() => map[-1]);

            map.Clear();
            string value;
            Assert.False(map.TryGet(950, out value));
            // TryGet on a cleared map returns false and sets the value to null.
            Assert.Null(value);
        }

        [Fact]
        public async Task ReadersFindPublishedKeysWhileAWriterGrowsTheMap()
        {
            var map = new ConcurrentHashMap<int, int>();
            for (int k = 0; k < 100; k++)
            {
                map.Put(k, k);
            }

            // One writer adds keys 100 to 19999, while the readers below look up keys placed
            // before it started.
            Task writer = Task.Run(() =>
            {
                for (int k = 100; k < 20000; k++)
                {
                    map.Put(k, k);
                }
            });
            // Reader r looks up key r*20, that is 0, 20, 40 and 60, until the writer ends; every
            // lookup must succeed even while the table grows.
            Parallel.For(0, 4, r =>
            {
                while (!writer.IsCompleted)
                {
                    int value;
                    Assert.True(map.TryGet(r * 20, out value));
                    Assert.Equal(r * 20, value);
                }
            });
            await writer;

            Assert.Equal(20000, map.Count);
        }

        // All keys hash alike, so the second key's probe passes the first key's slot.
        class SameHashKey : IEquatable<SameHashKey>
        {
            /// <summary>
            /// The hook is one-shot: it is cleared before it runs, so the hook's own TryGet, which
            /// hashes the key again, does not call it a second time.
            /// </summary>
            public Action OnHash;
            public bool Equals(SameHashKey other) { return ReferenceEquals(this, other); }
            public override int GetHashCode()
            {
                Action hook = OnHash;
                OnHash = null;
                hook?.Invoke();
                // A constant hash puts every key on one probe chain.
                return 7;
            }
        }

        [Fact]
        public void AReaderFindsTheOtherKeysWhileARemoveRebuilds()
        {
            var map = new ConcurrentHashMap<SameHashKey, int>();
            var first = new SameHashKey();
            var second = new SameHashKey();
            map.Put(first, 1);
            map.Put(second, 2);
            bool found = false;
            // The rebuild after the removal hashes the second key again; the lookup runs then.
            second.OnHash = () => found = map.TryGet(second, out _);

            Assert.True(map.Remove(first));
            // found was set inside Remove, so the second key stayed visible during the rebuild.
            Assert.True(found);
            Assert.False(map.Contains(first));
            Assert.Equal(2, map[second]);
        }
    }
}
