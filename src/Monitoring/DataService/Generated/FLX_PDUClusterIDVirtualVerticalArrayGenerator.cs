/*
 * Builds a byte column of cluster IDs for FlexRay PDU datagrams, each value returned by the
 * decoder. CreateIndex splits the first count datagrams into blocks and computes them in parallel.
 * UpdateValue recomputes a single slot, using the same datagram array and decoder stored at
 * construction.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
	public class FLX_PDUClusterIDVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
	{
		private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public FLX_PDUClusterIDVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
		{
			this.array = array;
			this.dataInfo = dataInfo;
		}

        public object CreateIndex(int cap, int count)
		{
            // Slots past count stay 0 until UpdateValue fills them.
            var result = new Byte[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            // The decoder is called concurrently across blocks, so GetClusterID must tolerate
            // parallel calls.
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = dataInfo.GetClusterID(ref array[k]);
                }
            });

            return result;
        }

        /// <summary>
        /// The column must be the Byte[] that CreateIndex made, and the index must be valid for
        /// both arrays.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (Byte[])array;
            array2[index] = dataInfo.GetClusterID(ref this.array[index]);
        }
	}
}
