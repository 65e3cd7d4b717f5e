/*
 * Builds a bool column of null frame bits for FlexRay PDU datagrams, each value computed by the
 * decoder. CreateIndex fills the first count entries in parallel blocks. UpdateValue recomputes
 * one entry from the current datagram.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
	public class FLX_PDUNullFrameBitVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
	{
		private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public FLX_PDUNullFrameBitVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
		{
			this.array = array;
			this.dataInfo = dataInfo;
		}

        public object CreateIndex(int cap, int count)
		{
            // Entries from count to cap − 1 remain false, the same value as a cleared bit.
            var result = new bool[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            // The blocks cover disjoint ranges, but the shared decoder is called from several
            // threads at once.
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = dataInfo.GetNullFrameBit(ref array[k]);
                }
            });

            return result;
        }

        /// <summary>
        /// Throws InvalidCastException if given anything but the bool[] from CreateIndex.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (bool[])array;
            array2[index] = dataInfo.GetNullFrameBit(ref this.array[index]);
        }
	}
}
