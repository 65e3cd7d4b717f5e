/*
 * Builds a string column of FlexRay datagram types, computed per datagram by the decoder.
 * CreateIndex computes the first count entries in parallel blocks. UpdateValue recomputes one
 * entry of an existing column from the datagram array held since construction.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
	public class FLXTypeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLXDatagramDecoder
	{
		private FLXDatagram[] array;
        /// <summary>
        /// Called from several threads during CreateIndex, so its GetType must allow concurrent
        /// use.
        /// </summary>
        private Decoder dataInfo;

        public FLXTypeVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo)
		{
			this.array = array;
			this.dataInfo = dataInfo;
		}

        public object CreateIndex(int cap, int count)
		{
            var result = new String[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            // Block count is count divided by the block size, rounded up; a count of 0 runs
            // nothing.
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    // This calls the decoder's GetType taking a datagram by reference, not
                    // Object.GetType, which takes no arguments.
                    result[k] = dataInfo.GetType(ref array[k]);
                }
            });

            return result;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (String[])array;
            array2[index] = dataInfo.GetType(ref this.array[index]);
        }
	}
}
