/*
 * Fills a string column by asking the decoder for an icon name for each CANDatagram. CreateIndex
 * computes all rows below count in parallel blocks, and UpdateValue recomputes single rows. The
 * decoder and the datagram array are fixed at construction.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class CANIconNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator
        where Decoder : ICANDatagramDecoder
    {
        CANDatagram[] array;
        Decoder dataInfo;

        public CANIconNameVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new string[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) =>
            {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    // The decoder is invoked from several worker threads at once. It receives the
                    // datagram by ref, so it sees, and could change, the stored element itself.
                    array2[y] = dataInfo.GetIconName(ref array[y]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (string[])array;
            array2[index] = dataInfo.GetIconName(ref this.array[index]);
        }
    }
}
