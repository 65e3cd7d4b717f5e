using System.Threading.Tasks;
using torneTec.BusNavigator.DataStructures.Common;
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
            queue.Dispose();

            int item;
            Assert.True(queue.Dequeue(out item));
            Assert.Equal(1, item);
            Assert.True(queue.Dequeue(out item));
            Assert.Equal(2, item);
            Assert.False(queue.Dequeue(out item));
            Assert.Equal(0, item);
        }

        [Fact(Timeout = 10000)]
        public async Task WaitingConsumerGetsItemAndIsReleasedByDispose()
        {
            var queue = new BlockingQueue<string>();
            Task<string> consumer = Task.Run(() => { string s; return queue.Dequeue(out s) ? s : null; });
            queue.Enqueue("a");
            Assert.Equal("a", await consumer);

            Task<bool> waiting = Task.Run(() => { string s; return queue.Dequeue(out s); });
            Assert.NotSame(waiting, await Task.WhenAny(waiting, Task.Delay(200)));
            queue.Dispose();

            Assert.False(await waiting);
        }
    }
}
