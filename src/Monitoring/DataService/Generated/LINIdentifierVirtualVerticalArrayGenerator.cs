/*
 * Computes a LIN_Identifier column through the decoder, one value per LINDatagram. CreateIndex
 * evaluates all rows below count in parallel blocks, and UpdateValue recomputes one row. The
 * datagram array and the decoder, whose type is fixed by the Decoder parameter, are set once in
 * the constructor.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class LINIdentifierVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator
        where Decoder : ILINDatagramDecoder
    {
        LINDatagram[] array;
        Decoder dataInfo;

        public LINIdentifierVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            LIN_Identifier[] array2 = new LIN_Identifier[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) =>
            {
                int start = i * blockSize;
                // end caps the block at count, so a final partial block reads no datagram past
                // count. Rows from count to cap keep their default value.
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    // The decoder is called concurrently from several threads, so
                    // GetIdentifier must allow that.
                    array2[y] = dataInfo.GetIdentifier(ref array[y]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (LIN_Identifier[])array;
            array2[index] = dataInfo.GetIdentifier(ref this.array[index]);
        }
    }
}
