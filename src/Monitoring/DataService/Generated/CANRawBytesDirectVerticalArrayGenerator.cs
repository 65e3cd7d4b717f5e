/*
 * Builds a jagged byte column whose row y holds the rawBytes of CANDatagram y. CreateIndex fills
 * it in parallel blocks, and UpdateValue refreshes it one row at a time.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class CANRawBytesDirectVerticalArrayGenerator : IArrayGenerator
    {
        CANDatagram[] array;

        public CANRawBytesDirectVerticalArrayGenerator(CANDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new byte[cap][];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].rawBytes; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            // The parameter named array shadows the field, so this.array is the datagram source
            // and array2 is the column. A column of another type makes the cast throw
            // InvalidCastException.
            var array2  =(byte[][])array;
            array2[index] = this.array[index].rawBytes; 
        }
    }
}
