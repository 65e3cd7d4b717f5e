/*
 * Builds a string column of controller names that the decoder derives from each LINDatagram.
 * CreateIndex computes the rows below count in parallel blocks, and UpdateValue computes single
 * rows. Rows from count to cap remain null.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class LINControllerNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator
        where Decoder : ILINDatagramDecoder
    {
        LINDatagram[] array;
        Decoder dataInfo;

        public LINControllerNameVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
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
                    // GetControllerName is called from several threads at once and gets a ref to
                    // the stored datagram, not a copy. Each call writes only its own row of
                    // array2.
                    array2[y] = dataInfo.GetControllerName(ref array[y]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (string[])array;
            array2[index] = dataInfo.GetControllerName(ref this.array[index]);
        }
    }
}
