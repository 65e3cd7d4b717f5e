/*
 * Builds a DateTime column for an array of FLX_PDUDatagram, each date obtained from the decoder
 * with the datagram passed by ref. CreateIndex sizes the column to cap, fills the first count
 * entries in parallel blocks, and leaves the rest at default(DateTime); UpdateValue recomputes one
 * entry.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    public class FLX_PDUDateVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public FLX_PDUDateVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            DateTime[] array2 = new DateTime[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // The block count is rounded up so every index below count is covered; count 0 gives
            // no iterations.
            int n = (count / blockSize) + (((count % blockSize) > 0) ? 1 : 0);
            // Each block writes only its own index range, but GetDate runs on several threads
            // concurrently.
            Parallel.For(0, n, i =>
            {
                int s = i * blockSize;
                int e = Math.Min(count, s + blockSize);
                for (int j = s; j < e; j++)
                {
                    array2[j] = dataInfo.GetDate(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// The array argument must be the DateTime[] that CreateIndex produced; any other type
        /// makes the cast throw.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (DateTime[])array;
            array2[index] = dataInfo.GetDate(ref this.array[index]);
        }
    }
}
