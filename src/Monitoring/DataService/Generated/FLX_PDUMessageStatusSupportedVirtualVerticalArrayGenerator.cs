/*
 * Builds a per-row column of bool flags for an FLX_PDU datagram buffer, read from each datagram by
 * the decoder's GetMessageStatusSupported. CreateIndex fills rows 0..count-1 of a cap-long array
 * in parallel blocks, leaving the rest false, and UpdateValue refreshes a single row of that
 * array.
 */
using System;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLX_PDUMessageStatusSupportedVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;
        public FLX_PDUMessageStatusSupportedVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var arr = new bool[cap];

            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blocks = (count / blockSize) + (count % blockSize > 0 ? 1 : 0);

            // Each block writes its own range of rows, so no two blocks touch the same slot; count
            // 0 gives zero blocks and an all-false array.
            System.Threading.Tasks.Parallel.For(0, blocks, i =>
            {
                var startIndex = (i * blockSize);
                var end = Math.Min(count, startIndex + blockSize);
                for (int j = startIndex; j < end; j++)
                {
                    arr[j] = dataInfo.GetMessageStatusSupported(ref array[j]);
                }
            });

            return arr;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (bool[])array;
            array2[index] = dataInfo.GetMessageStatusSupported(ref this.array[index]);
        }
    }
}
