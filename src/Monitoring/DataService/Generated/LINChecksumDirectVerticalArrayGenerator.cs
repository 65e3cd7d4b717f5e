/*
 * Builds a byte column of the checksum field of each LINDatagram. CreateIndex fills the first
 * count rows in parallel, and UpdateValue rewrites one row of a column it made earlier.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class LINChecksumDirectVerticalArrayGenerator : IArrayGenerator
    {
        LINDatagram[] array;

        public LINChecksumDirectVerticalArrayGenerator(LINDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new byte[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Rounds the block count up. With a count of 10 and a block size of 4, 10 / 4 gives 2,
            // and the remainder of 2 adds one more block for rows 8 and 9.
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].checksum; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2  =(byte[])array;
            array2[index] = this.array[index].checksum; 
        }
    }
}
