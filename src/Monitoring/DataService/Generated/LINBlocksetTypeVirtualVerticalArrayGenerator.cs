/*
 * Builds a string column of blockset types for LIN datagrams, each value computed by the decoder.
 * CreateIndex computes the first count entries in parallel blocks. UpdateValue refreshes a single
 * entry, reading from the datagram array given at construction.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
	public class LINBlocksetTypeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
	{
		private LINDatagram[] array;
        private Decoder dataInfo;

        public LINBlocksetTypeVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
		{
			this.array = array;
			this.dataInfo = dataInfo;
		}

        public object CreateIndex(int cap, int count)
		{
            // Entries past count remain null.
            var result = new String[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            // Threads write disjoint ranges of result, but all of them share the decoder, which
            // must therefore allow concurrent calls.
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = dataInfo.GetBlocksetType(ref array[k]);
                }
            });

            return result;
        }

        /// <summary>
        /// The parameter array is the column; this.array holds the datagrams.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (String[])array;
            array2[index] = dataInfo.GetBlocksetType(ref this.array[index]);
        }
	}
}
