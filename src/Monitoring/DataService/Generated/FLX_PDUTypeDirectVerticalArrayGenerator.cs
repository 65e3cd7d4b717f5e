/*
 * Collects the PDUType stored in each FLX_PDUDatagram into a typed column. CreateIndex fills it in
 * parallel blocks, and UpdateValue refreshes it per row from the datagram array kept since
 * construction.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class FLX_PDUTypeDirectVerticalArrayGenerator : IArrayGenerator
    {
        FLX_PDUDatagram[] array;

        public FLX_PDUTypeDirectVerticalArrayGenerator(FLX_PDUDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            // cap sets the column length and may exceed count; rows past count keep the default
            // PDUType value.
            var array2 = new PDUType[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].type; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (PDUType[])array;
            array2[index] = this.array[index].type;
        }
    }
}
