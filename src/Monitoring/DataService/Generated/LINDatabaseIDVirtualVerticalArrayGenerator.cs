/*
 * CreateIndex asks the decoder about each of the first count datagrams and stores the Int32
 * results in a cap-long array, leaving later slots 0; UpdateValue later recomputes one slot of
 * that same array.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Column index of database IDs decoded from each LIN datagram.
    /// </summary>
    public class LINDatabaseIDVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
    {
        private LINDatagram[] array;
        private Decoder dataInfo;
        public LINDatabaseIDVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var arr = new Int32[cap];

            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Blocks round up, so a partial final block is still processed, and Math.Min below
            // stops it at count.
            int blocks = (count / blockSize) + (count % blockSize > 0 ? 1 : 0);

            System.Threading.Tasks.Parallel.For(0, blocks, i =>
            {
                var startIndex = (i * blockSize);
                var end = Math.Min(count, startIndex + blockSize);
                for (int j = startIndex; j < end; j++)
                {
                    arr[j] = dataInfo.GetDatabaseID(ref array[j]);
                }
            });

            return arr;
        }

        public void UpdateValue(int index, object array)
        {
            // array here is the column returned by CreateIndex, while this.array is the datagram
            // buffer the value is decoded from.
            var array2 = (Int32[])array;
            array2[index] = dataInfo.GetDatabaseID(ref this.array[index]);
        }
    }
}
