/*
 * Builds a per-row column of measurement timestamps for an FLX datagram buffer, read from each
 * datagram by the decoder. CreateIndex returns a double array of length cap with only the first
 * count rows filled and the rest left 0; UpdateValue rewrites one row of that same array after the
 * buffer changes it.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXMeasurementTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLXDatagramDecoder
    {
        private FLXDatagram[] array;
        private Decoder dataInfo;
        public FLXMeasurementTimestampVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var arr = new double[cap];

            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Ceiling of count over the block size: count 25 with a block size of 10 gives 2 + 1 =
            // 3 blocks, the last covering rows 20..24.
            int blocks = (count / blockSize) + (count % blockSize > 0 ? 1 : 0);

            System.Threading.Tasks.Parallel.For(0, blocks, i =>
            {
                var startIndex = (i * blockSize);
                var end = Math.Min(count, startIndex + blockSize);
                for (int j = startIndex; j < end; j++)
                {
                    arr[j] = dataInfo.GetMeasurementTimestamp(ref array[j]);
                }
            });

            return arr;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetMeasurementTimestamp(ref this.array[index]);
        }
    }
}
