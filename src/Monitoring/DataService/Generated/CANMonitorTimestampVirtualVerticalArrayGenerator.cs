/*
 * Builds a double column of monitor timestamps for an array of CANDatagram, each value computed by
 * the decoder from a datagram passed by ref. CreateIndex allocates cap slots and fills indices
 * 0..count-1 in parallel blocks; UpdateValue rewrites one index of such a column.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    public class CANMonitorTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ICANDatagramDecoder
    {
        private CANDatagram[] array;
        private Decoder dataInfo;

        public CANMonitorTimestampVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            double[] array2 = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // The block count is the ceiling of count / blockSize, so a partial final block still
            // gets an iteration. Slots at count and beyond keep 0.0.
            int n = (count / blockSize) + (((count % blockSize) > 0) ? 1 : 0);
            // Each iteration owns the index range [i*blockSize, min(count, s+blockSize)), so no
            // two iterations touch the same slot.
            Parallel.For(0, n, i =>
            {
                int s = i * blockSize;
                int e = Math.Min(count, s + blockSize);
                for (int j = s; j < e; j++)
                {
                    array2[j] = dataInfo.GetMonitorTimestamp(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// this.array is the datagram source, while the array parameter must be the double[] column
        /// that CreateIndex returned.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetMonitorTimestamp(ref this.array[index]);
        }
    }
}
