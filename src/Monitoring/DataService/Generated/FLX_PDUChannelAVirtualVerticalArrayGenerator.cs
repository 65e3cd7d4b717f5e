/*
 * Builds a bool column of channel-A flags over PDU datagrams. For each record it asks a decoder
 * for the channel instead of reading a field directly. CreateIndex covers the first count records
 * in parallel blocks that write disjoint ranges. UpdateValue recomputes one position, using the
 * same decoder call.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Like the direct generator, but the channel flag is read through the decoder for each PDU.
    /// </summary>
    public class FLX_PDUChannelAVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        FLX_PDUDatagram[] array;
        Decoder dataInfo;
        public FLX_PDUChannelAVirtualVerticalArrayGenerator(
            FLX_PDUDatagram[] array,
            Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            // Allocated at cap so that positions past count exist for UpdateValue. They stay false
            // until set.
            var arr = new bool[cap];
            int blocksize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Counts whole blocks plus one more for a partial remainder. Each block's range is
            // clipped to count in the loop.
            int numBlocks = (count / blocksize) + ((count % blocksize > 0) ? 1 : 0);
            Parallel.For(0, numBlocks, (int i) => {
                int startidx = i * blocksize;
                int end = System.Math.Min(count, startidx + blocksize);
                for (int k = startidx; k < end; k++)
                {
                    // Passes the array slot by reference, so the decoder reads the stored element
                    // in place.
                    arr[k] = dataInfo.GetChannel(ref array[k]) == FLXChannel.flxChannelA;
                }

            });
            return arr;
        }

        public void UpdateValue(int index, object array)
        {
            // The parameter shadows the field: array2 is the flag column, and this.array holds the
            // PDU datagrams.
            var array2 = (bool[])array;
            array2[index] = dataInfo.GetChannel(ref this.array[index]) == FLXChannel.flxChannelA;
        }
    }
}
