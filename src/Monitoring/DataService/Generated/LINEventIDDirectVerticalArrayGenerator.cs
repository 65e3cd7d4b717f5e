/*
 * Gathers the eventID of each LINDatagram into an EventID column, filled in parallel blocks by
 * CreateIndex. UpdateValue rewrites a single row of that column from the same datagram array.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class LINEventIDDirectVerticalArrayGenerator : IArrayGenerator
    {
        LINDatagram[] array;

        public LINEventIDDirectVerticalArrayGenerator(LINDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new EventID[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                // Blocks cover disjoint ranges, so no two threads write the same row. count must
                // not exceed cap or the datagram array length, or indexing throws.
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].eventID; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (EventID[])array;
            array2[index] = this.array[index].eventID;
        }
    }
}
