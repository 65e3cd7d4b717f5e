/*
 * Copies each FlexRay datagram's messageStatusSupported flag into a Boolean column. CreateIndex
 * fills the first count entries in parallel, block by block. UpdateValue rewrites one entry from
 * the datagram at that index.
 */
using System;
using System.Linq;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXMessageStatusSupportedDirectVerticalArrayGenerator : IArrayGenerator
    {
        private FLXDatagram[] array;
        public FLXMessageStatusSupportedDirectVerticalArrayGenerator(FLXDatagram[] array)
		{
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
		{
            // Entries from count up to cap − 1 stay false, which cannot be told apart from a
            // datagram whose flag is false.
            var result = new Boolean[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            // Each block writes only its own index range.
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = array[k].messageStatusSupported;
                }
            });

            return result;
        }

        /// <summary>
        /// Throws InvalidCastException unless given the Boolean[] built by CreateIndex.
        /// </summary>
        public void UpdateValue(int index, object array)
		{
            var casted = (Boolean[]) array;
            casted[index] = this.array[index].messageStatusSupported;
        }
    }
}
