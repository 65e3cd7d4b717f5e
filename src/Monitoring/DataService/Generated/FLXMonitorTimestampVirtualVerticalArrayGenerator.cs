/*
 * Computes a double column of monitor timestamps, one per FLXDatagram, through the decoder given
 * at construction. CreateIndex evaluates all rows below count in parallel, and UpdateValue
 * recomputes a single row on request.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXMonitorTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator
        where Decoder : IFLXDatagramDecoder
    {
        FLXDatagram[] array;
        Decoder dataInfo;

        public FLXMonitorTimestampVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // For example, a count of 1001 with a block size of 500 gives 2 full blocks plus 1,
            // and the third block handles only row 1000.
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) =>
            {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = dataInfo.GetMonitorTimestamp(ref array[y]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetMonitorTimestamp(ref this.array[index]);
        }
    }
}
