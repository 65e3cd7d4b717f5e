/*
 * Builds a double column of the onlineTimestamp field read directly from each FLXDatagram, with no
 * decoder involved. CreateIndex fills the first count of cap slots in parallel blocks; UpdateValue
 * copies one index again.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class FLXOnlineTimestampDirectVerticalArrayGenerator : IArrayGenerator
    {
        private FLXDatagram[] array;

        public FLXOnlineTimestampDirectVerticalArrayGenerator(FLXDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            double[] array2 = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // The block count is rounded up; for example, count 1 gives one block covering index 0
            // alone.
            int n = (count / blockSize) + (((count % blockSize) > 0) ? 1 : 0);
            Parallel.For(0, n, i =>
            {
                int s = i * blockSize;
                int e = Math.Min(count, s + blockSize);
                for (int j = s; j < e; j++)
                {
                    array2[j] = array[j].onlineTimestamp;
                }
            });
            return array2;
        }

        /// <summary>
        /// The parameter shadows the field; this.array is the datagram source and cArray is the
        /// column being updated.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            double[] cArray = (double[])array;
            cArray[index] = this.array[index].onlineTimestamp;
        }
    }
}
