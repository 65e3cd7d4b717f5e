/*
 * Copies the direction of each LINDatagram into a Direction column sized by cap, filling the rows
 * below count in parallel blocks. UpdateValue refreshes one row from the stored datagram array.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class LINDirectionDirectVerticalArrayGenerator : IArrayGenerator
    {
        LINDatagram[] array;

        public LINDirectionDirectVerticalArrayGenerator(LINDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new Direction[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].direction; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            // Here array is the column passed in and this.array is the datagrams. The cast throws
            // InvalidCastException if the column is not a Direction array.
            var array2 = (Direction[])array;
            array2[index] = this.array[index].direction;
        }
    }
}
