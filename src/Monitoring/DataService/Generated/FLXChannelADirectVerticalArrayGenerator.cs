/*
 * Builds and updates a bool column marking which FLX datagrams are on channel A, with one flag per
 * datagram index. CreateIndex fills the column in parallel blocks, and UpdateValue recomputes a
 * single position.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXChannelADirectVerticalArrayGenerator : IArrayGenerator
    {
        FLXDatagram[] array;
        public FLXChannelADirectVerticalArrayGenerator(FLXDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            // The column is sized to cap, but only the first count positions are computed. The
            // later slots stay false until UpdateValue fills them.
            var arr = new bool[cap];
            int blocksize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Rounds up to whole blocks. With count 10 and a block size of 4, this gives 2+1=3
            // blocks, and the last one covers 8 and 9.
            int numBlocks = (count / blocksize) + ((count % blocksize > 0) ? 1 : 0);
            Parallel.For(0, numBlocks, (int i) => {
                int startidx = i * blocksize;
                int end = System.Math.Min(count, startidx + blocksize);
                for (int k = startidx; k < end; k++)
                {
                    arr[k] = array[k].channel == FLXChannel.flxChannelA;
                }

            });
            return arr;
        }

        public void UpdateValue(int index, object array)
        {
            bool[] arr = (bool[])array;
            // The parameter named array is the bool column. this.array is the datagram source.
            arr[index] = this.array[index].channel == FLXChannel.flxChannelA;
        }
    }
}
