/*
 * Builds a string column of controller names for an array of CANDatagram, each name derived by the
 * decoder from a datagram passed by ref. CreateIndex allocates a cap-sized column and fills its
 * first count slots in parallel blocks. UpdateValue recomputes a single slot of a column that
 * CreateIndex returned.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    public class CANControllerNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ICANDatagramDecoder
    {
        private CANDatagram[] array;
        private Decoder dataInfo;

        public CANControllerNameVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            string[] array2 = new string[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // n is count divided by the block size, rounded up. For example, count 2500 with a
            // block size of 1000 gives 2 + 1 = 3 blocks, the last covering 2000..2499. Slots from
            // count to cap - 1 stay null.
            int n = (count / blockSize) + (((count % blockSize) > 0) ? 1 : 0);
            // Blocks cover disjoint index ranges, so no two iterations write the same slot. The
            // decoder, however, is called from several threads at once.
            Parallel.For(0, n, i =>
            {
                int s = i * blockSize;
                int e = Math.Min(count, s + blockSize);
                for (int j = s; j < e; j++)
                {
                    array2[j] = dataInfo.GetControllerName(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// The parameter array shadows the field: this.array is the datagram source and array is
        /// the column. Passing anything other than a string[] makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (string[])array;
            array2[index] = dataInfo.GetControllerName(ref this.array[index]);
        }
    }
}
