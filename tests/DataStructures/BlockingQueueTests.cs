/*
 * Checks how blocking queues end. After Dispose, items already queued are still handed out, and
 * then Dequeue returns false with a default item. A waiting consumer receives an enqueued item and
 * is later released by Dispose. A CancelableBlockingQueue releases all consumers waiting on it
 * through either DeActivate or Dispose. Timeouts on the async tests turn a hang into a failure.
 */
using System.Linq;
using System.Threading.Tasks;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using Xunit;

namespace Tests.DataStructures
{
    public class BlockingQueueTests
    {
        [Fact]
        public void HandsOutRemainingItemsThenFalseAfterDispose()
        {
            var queue = new BlockingQueue<int>();
            queue.Enqueue(1);
            queue.Enqueue(2);
            // Dispose comes after both Enqueue calls, so the two items are still queued.
            queue.Dispose();

            int item;
            Assert.True(queue.Dequeue(out item));
            Assert.Equal(1, item);
            Assert.True(queue.Dequeue(out item));
            Assert.Equal(2, item);
            Assert.False(queue.Dequeue(out item));
            // The failed Dequeue sets the out value to default(int), which is 0.
            Assert.Equal(0, item);
        }

        [Fact(Timeout = 10000)]
        public async Task WaitingConsumerGetsItemAndIsReleasedByDispose()
        {
            var queue = new BlockingQueue<string>();
            // The consumer starts before anything is queued, so it may already be waiting when "a"
            // arrives.
            Task<string> consumer = Task.Run(() => { string s; return queue.Dequeue(out s) ? s : null; });
            queue.Enqueue("a");
            Assert.Equal("a", await consumer);

            Task<bool> waiting = Task.Run(() => { string s; return queue.Dequeue(out s); });
            // If the delay wins within 200 ms, the second consumer is still blocked on the empty
            // queue.
            Assert.NotSame(waiting, await Task.WhenAny(waiting, Task.Delay(200)));
            queue.Dispose();

            // Dispose alone releases that waiting consumer, with false.
            Assert.False(await waiting);
        }

        /// <summary>
        /// DeActivate and Dispose release every consumer waiting on the empty queue.
        /// </summary>
        [Theory(Timeout = 10000)]
        [InlineData(false)]
        [InlineData(true)]
        public async Task CancelableQueueReleasesEveryWaitingConsumer(bool dispose)
        {
            var queue = new CancelableBlockingQueue<int>();
            // Three consumers start on the empty queue; the delay gives them time to block.
            Task<bool>[] waiting = Enumerable.Range(0, 3).Select(n => Task.Run(() => { int i; return queue.Dequeue(out i); })).ToArray();
            await Task.Delay(200);
            if (dispose)
                queue.Dispose();
            else
                queue.DeActivate();

            Task all = Task.WhenAll(waiting);
            // All three must finish within 2 s of the release.
            Assert.Same(all, await Task.WhenAny(all, Task.Delay(2000)));
            // Reading Result does not block here, because every task has finished.
            Assert.All(waiting, t => Assert.False(t.Result));
        }
    }
}
