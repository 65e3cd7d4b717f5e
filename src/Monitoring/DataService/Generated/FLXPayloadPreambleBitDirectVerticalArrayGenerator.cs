/*
 * Builds a bool column from the payloadPreambleBit field of each FLXDatagram, filled in parallel
 * blocks by CreateIndex. UpdateValue copies the bit for one index into an existing column.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXPayloadPreambleBitDirectVerticalArrayGenerator : IArrayGenerator
    {
        FLXDatagram[] array;

        public FLXPayloadPreambleBitDirectVerticalArrayGenerator(FLXDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new bool[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                // end is clipped to count, so the last, partial block stops at the final row. Rows
                // from count up to cap stay false.
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].payloadPreambleBit; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2  =(bool[])array;
            array2[index] = this.array[index].payloadPreambleBit; 
        }
    }
}
