/*
 * Copies the dataLengthCode of each CANDatagram into a byte column of length cap, filling the rows
 * below count in parallel. UpdateValue refreshes a single row once CreateIndex has produced the
 * column.
 */
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class CANDataLengthCodeDirectVerticalArrayGenerator : IArrayGenerator
    {
        CANDatagram[] array;

        public CANDataLengthCodeDirectVerticalArrayGenerator(CANDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array2 = new byte[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numBlocks = count / blockSize + (count % blockSize > 0 ? 1 : 0);
            Parallel.For(0, numBlocks, (i) => {
                int start = i * blockSize;
                // Blocks write disjoint row ranges, so the threads share array2 without locking.
                // Rows from count to cap stay 0. count must not exceed cap or the datagram array
                // length, or indexing throws.
                for (int y = start, end = Math.Min(count, start + blockSize); y < end; ++y)
                {
                    array2[y] = array[y].dataLengthCode; 
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2  =(byte[])array;
            array2[index] = this.array[index].dataLengthCode; 
        }
    }
}
