/*
 * Copies each FlexRay datagram's deltatime into a double column. CreateIndex fills indices 0 to
 * count − 1 in parallel blocks and leaves the rest of cap at 0.0. UpdateValue refreshes a single
 * index.
 */
using System;
using System.Linq;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXDeltatimeDirectVerticalArrayGenerator : IArrayGenerator
    {
        private FLXDatagram[] array;
        public FLXDeltatimeDirectVerticalArrayGenerator(FLXDatagram[] array)
		{
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
		{
            var result = new Double[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Ceiling division: a count that is an exact multiple of the block size adds no extra
            // block, and any remainder adds one.
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    // Blocks never overlap, so no two threads write the same slot.
                    result[k] = array[k].deltatime;
                }
            });

            return result;
        }

        /// <summary>
        /// The index must lie within both the datagram array and the column.
        /// </summary>
        public void UpdateValue(int index, object array)
		{
            var casted = (Double[]) array;
            casted[index] = this.array[index].deltatime;
        }
    }
}
