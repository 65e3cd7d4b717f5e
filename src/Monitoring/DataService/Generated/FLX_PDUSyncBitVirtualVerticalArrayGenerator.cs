/*
 * Creates a bool column of sync bits, each obtained from the decoder for one FLX_PDUDatagram.
 * CreateIndex computes the rows below count in parallel blocks, and UpdateValue recomputes one row
 * in a column it is given.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLX_PDUSyncBitVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator
        where Decoder : IFLX_PDUDatagramDecoder
    {
        FLX_PDUDatagram[] array;
        Decoder dataInfo;

        public FLX_PDUSyncBitVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            bool[] array2 = new bool[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) =>
            {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = dataInfo.GetSyncBit(ref array[y]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (bool[])array;
            // The column arrives as object and is cast back to bool[]. A column from another
            // generator throws InvalidCastException, and an index outside either array throws
            // IndexOutOfRangeException.
            array2[index] = dataInfo.GetSyncBit(ref this.array[index]);
        }
    }
}
