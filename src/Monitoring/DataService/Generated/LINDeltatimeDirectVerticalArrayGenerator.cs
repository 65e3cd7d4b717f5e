/*
 * Copies each LIN datagram's deltatime field into a double column with no decoder involved.
 * CreateIndex fills the first count entries in parallel blocks and leaves the rest of cap at 0.0.
 * UpdateValue rewrites one entry.
 */
using System;
using System.Linq;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class LINDeltatimeDirectVerticalArrayGenerator : IArrayGenerator
    {
        private LINDatagram[] array;
        public LINDeltatimeDirectVerticalArrayGenerator(LINDatagram[] array)
		{
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
		{
            var result = new Double[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // With a block size of 1000, say, a count of 3000 gives exactly 3 blocks; a count of
            // 3001 gives 4.
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = array[k].deltatime;
                }
            });

            return result;
        }

        /// <summary>
        /// Needs the Double[] from CreateIndex and an index that is valid in both arrays.
        /// </summary>
        public void UpdateValue(int index, object array)
		{
            var casted = (Double[]) array;
            casted[index] = this.array[index].deltatime;
        }
    }
}
