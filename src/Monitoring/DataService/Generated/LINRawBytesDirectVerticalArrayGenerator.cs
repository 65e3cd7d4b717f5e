/*
 * Builds a per-row column of the rawBytes field of each LIN datagram, read straight from the
 * struct without a decoder. CreateIndex fills the first count slots of a cap-long jagged array in
 * parallel blocks, leaving the rest null, and UpdateValue replaces one slot when that row changes.
 */
using System;
using System.Linq;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class LINRawBytesDirectVerticalArrayGenerator : IArrayGenerator
    {
        private LINDatagram[] array;
        public LINRawBytesDirectVerticalArrayGenerator(LINDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var arr = new Byte[cap][];

            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blocks = (count / blockSize) + (count % blockSize > 0 ? 1 : 0);

            System.Threading.Tasks.Parallel.For(0, blocks, i =>
            {
                var startIndex = (i * blockSize);
                var end = Math.Min(count, startIndex + blockSize);
                for (int j = startIndex; j < end; j++)
                {
                    arr[j] = array[j].rawBytes;
                }
            });

            return arr;
        }

        public void UpdateValue(int index, object array)
        {
            // The cast expects the array CreateIndex produced; any other object throws
            // InvalidCastException.
            Byte[][] arr = (Byte[][])array;
            arr[index] = this.array[index].rawBytes;
        }
    }
}
