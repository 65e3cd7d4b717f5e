/*
 * Copies the data length code of each FlexRay datagram into a byte column. CreateIndex splits the
 * first count datagrams into fixed-size blocks and fills them in parallel. UpdateValue rewrites
 * one slot from the datagram at that index.
 */
using System;
using System.Linq;

using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLXDataLengthCodeDirectVerticalArrayGenerator : IArrayGenerator
    {
        private FLXDatagram[] array;
        public FLXDataLengthCodeDirectVerticalArrayGenerator(FLXDatagram[] array)
		{
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
		{
            var result = new Byte[cap];

            var blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Rounds up, so a partial last block is still processed.
            var blockCount = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            System.Threading.Tasks.Parallel.For(0, blockCount, i =>
            {
                var localstart = i * blockSize;
                var localend = Math.Min(count, localstart + blockSize);
                for (var k = localstart; k < localend; k++)
                {
                    result[k] = array[k].dataLengthCode;
                }
            });

            // Slots from count to cap − 1 are left at 0, so there is spare room for UpdateValue on
            // later indices.
            return result;
        }

        public void UpdateValue(int index, object array)
		{
            // The column must be the Byte[] that CreateIndex returned; any other type fails this
            // cast.
            var casted = (Byte[]) array;
            casted[index] = this.array[index].dataLengthCode;
        }
    }
}
