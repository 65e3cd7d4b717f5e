/*
 * Builds a double column of measurement timestamps for LIN datagrams, each computed by the
 * decoder. CreateIndex fills the first count slots in parallel blocks. UpdateValue recomputes one
 * slot from the datagram at that index.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
	public class LINMeasurementTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
	{
		private LINDatagram[] array;
        private Decoder dataInfo;

        public LINMeasurementTimestampVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
		{
			this.array = array;
			this.dataInfo = dataInfo;
		}

        public object CreateIndex(int cap, int count)
		{
            // Slots from count to cap − 1 stay 0.0, which looks the same as a real timestamp of
            // zero.
            var result = new Double[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            // The decoder's GetMeasurementTimestamp is called from several threads at once.
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = dataInfo.GetMeasurementTimestamp(ref array[k]);
                }
            });

            return result;
        }

        /// <summary>
        /// Throws InvalidCastException if the column is not the Double[] built by CreateIndex.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (Double[])array;
            array2[index] = dataInfo.GetMeasurementTimestamp(ref this.array[index]);
        }
	}
}
