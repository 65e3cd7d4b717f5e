/*
 * Fills a column of byte arrays with each FlexRay PDU datagram's rawBytes. CreateIndex does this
 * in parallel blocks over the first count datagrams. UpdateValue replaces one entry.
 */
using System;
using System.Linq;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLX_PDURawBytesDirectVerticalArrayGenerator : IArrayGenerator
    {
        private FLX_PDUDatagram[] array;
        public FLX_PDURawBytesDirectVerticalArrayGenerator(FLX_PDUDatagram[] array)
		{
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
		{
            // Slots past count stay null.
            var result = new Byte[cap][];
            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    // Only the array reference is stored, so the column and the datagram share the
                    // same byte array and no bytes are copied.
                    result[k] = array[k].rawBytes;
                }
            });

            return result;
        }

        public void UpdateValue(int index, object array)
		{
            var casted = (Byte[][]) array;
            casted[index] = this.array[index].rawBytes;
        }
    }
}
