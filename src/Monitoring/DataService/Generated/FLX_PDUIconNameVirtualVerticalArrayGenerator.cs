/*
 * Builds a string column of icon names for an array of FLX_PDUDatagram, each computed by the
 * decoder with the datagram passed by ref. CreateIndex allocates cap entries and fills indices
 * below count in parallel blocks, leaving the tail null; UpdateValue refreshes a single entry of
 * that column.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    public class FLX_PDUIconNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public FLX_PDUIconNameVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            string[] array2 = new string[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // This is the ceiling of count / blockSize; for example, count 2000 with a block size
            // of 1000 gives exactly 2 blocks, with no extra partial block.
            int n = (count / blockSize) + (((count % blockSize) > 0) ? 1 : 0);
            // Index ranges per iteration don't overlap, so no slot is written twice, though
            // GetIconName is called concurrently.
            Parallel.For(0, n, i =>
            {
                int s = i * blockSize;
                int e = Math.Min(count, s + blockSize);
                for (int j = s; j < e; j++)
                {
                    array2[j] = dataInfo.GetIconName(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// this.array is the datagram source; the array parameter is the string[] column being
        /// patched.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (string[])array;
            array2[index] = dataInfo.GetIconName(ref this.array[index]);
        }
    }
}
