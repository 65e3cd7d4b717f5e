/*
 * Builds a byte column holding the controllerID of each CANDatagram up to count. CreateIndex fills
 * it in parallel blocks, and UpdateValue later rewrites one slot from the datagram array kept
 * since construction.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class CANControllerIDDirectVerticalArrayGenerator : IArrayGenerator
    {
        CANDatagram[] array;

        public CANControllerIDDirectVerticalArrayGenerator(CANDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new byte[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Rounds up. A count of 2500 with a block size of 1000 gives 3 blocks, and the last
            // block covers rows 2000 to 2499.
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].controllerID; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2  =(byte[])array;
            array2[index] = this.array[index].controllerID; 
        }
    }
}
