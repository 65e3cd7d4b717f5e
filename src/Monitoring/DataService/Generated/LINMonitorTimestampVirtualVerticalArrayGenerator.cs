/*
 * Builds a double column of monitor timestamps for LIN datagrams, with each value obtained from
 * the decoder. CreateIndex computes indices 0 to count − 1 in parallel blocks. UpdateValue
 * refreshes one index, using the datagram array and decoder fixed at construction.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
	public class LINMonitorTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
	{
		private LINDatagram[] array;
        private Decoder dataInfo;

        public LINMonitorTimestampVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
		{
			this.array = array;
			this.dataInfo = dataInfo;
		}

        public object CreateIndex(int cap, int count)
		{
            var result = new Double[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Block count rounds up. A count of 0 gives no blocks and returns a column of cap
            // zeros.
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                // The last block is clipped to count, so count must not exceed cap or the datagram
                // array length.
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = dataInfo.GetMonitorTimestamp(ref array[k]);
                }
            });

            return result;
        }

        /// <summary>
        /// The index must be valid in both the column and this.array.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (Double[])array;
            array2[index] = dataInfo.GetMonitorTimestamp(ref this.array[index]);
        }
	}
}
