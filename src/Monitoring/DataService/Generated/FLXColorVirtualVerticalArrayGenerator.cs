/*
 * Produces a DisplayColor column by letting the decoder compute a color for each FLXDatagram.
 * CreateIndex does the rows below count in parallel blocks, and UpdateValue does one row at a
 * time. The generic Decoder type, constrained to IFLXDatagramDecoder, is fixed per instance along
 * with the datagram array.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXColorVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator
        where Decoder : IFLXDatagramDecoder
    {
        FLXDatagram[] array;
        Decoder dataInfo;

        public FLXColorVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            DisplayColor[] array2 = new DisplayColor[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) =>
            {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    // This runs on several threads at once, so GetColor must tolerate concurrent
                    // calls. Each thread writes only its own rows of array2.
                    array2[y] = dataInfo.GetColor(ref array[y]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (DisplayColor[])array;
            array2[index] = dataInfo.GetColor(ref this.array[index]);
        }
    }
}
