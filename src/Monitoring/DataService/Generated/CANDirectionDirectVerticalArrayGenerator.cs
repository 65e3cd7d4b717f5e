/*
 * Fills an enum column with the direction field of each CAN datagram, reading it directly with no
 * decoder. CreateIndex builds the column in parallel blocks over the first count datagrams.
 * UpdateValue rewrites a single slot after the datagram at that index has changed.
 */
using System;
using System.Linq;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Copies direction into an enum column.
    /// </summary>
    public class CANDirectionDirectVerticalArrayGenerator : IArrayGenerator
    {
        private CANDatagram[] array;
        public CANDirectionDirectVerticalArrayGenerator(CANDatagram[] array)
		{
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
		{
            var result = new torneTec.BusNavigator.Monitoring.DataService.Data.Direction[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Gives the number of blocks, rounded up: with a block size of 1000, say, a count of
            // 2500 gives 2 + 1 = 3 blocks, covering 0–999, 1000–1999 and 2000–2499. A count of 0
            // gives no blocks and returns a column of cap default entries.
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                // Math.Min clips the last block at count; count must not exceed cap or the
                // datagram array length.
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = array[k].direction;
                }
            });

            return result;
        }

        /// <summary>
        /// Throws InvalidCastException if the column passed in is not a Direction array.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (torneTec.BusNavigator.Monitoring.DataService.Data.Direction[])array;
            array2[index] = this.array[index].direction;
        }
    }
}
