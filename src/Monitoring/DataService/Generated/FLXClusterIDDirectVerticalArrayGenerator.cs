/*
 * Gathers the clusterID of each FLXDatagram into a byte column of size cap, filling the first
 * count rows in parallel blocks. UpdateValue later rewrites one row from the same datagram array.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXClusterIDDirectVerticalArrayGenerator : IArrayGenerator
    {
        FLXDatagram[] array;

        public FLXClusterIDDirectVerticalArrayGenerator(FLXDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new byte[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // A count of 0 gives 0 blocks, so Parallel.For runs nothing and the column comes back
            // all zeros.
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].clusterID; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2  =(byte[])array;
            array2[index] = this.array[index].clusterID; 
        }
    }
}
