/*
 * Builds value columns of CAN delta times and online timestamps straight from the shared datagram
 * buffer, one double per buffer slot. CreateIndex fills a new array in parallel blocks, and
 * UpdateValue then refreshes a single slot of that same array after the datagram at that index
 * changes.
 */
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using System.Threading.Tasks;
// This is generated code. Do not modify directly

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public class CANDeltatimeDirectVerticalArrayGenerator : IArrayGenerator
    {
        /// <summary>
        /// The buffer array is kept by reference, so later writes to its slots are seen by
        /// UpdateValue.
        /// </summary>
        CANDatagram[] array;

        public CANDeltatimeDirectVerticalArrayGenerator(CANDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            var array = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Ceiling division of count by the block size: with blocks of B entries, a count of 2B
            // + 5 gives three tasks, the last covering 2B to 2B + 4. A count of 0 runs no task,
            // and slots from count up to cap keep their default of 0.
            int numTasks = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, numTasks, (i) => {
                int starti = i * blockSize;
                int endi = Math.Min(count, starti + blockSize);
                // Each task writes only its own range, so the parallel writes do not overlap.
                for (int j = starti; j < endi; j++)
                {
                    array[j] = this.array[j].deltatime;
                }
            });
            return array;
        }

        /// <summary>
        /// The array must be one that CreateIndex returned, since it is cast to double[] and
        /// written at the same index as the buffer slot.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            double[] pArray = (double[])array;
            pArray[index] = this.array[index].deltatime;
        }
    }

    public class CANOnlineTimestampDirectVerticalArrayGenerator : IArrayGenerator
    {
        CANDatagram[] array;

        public CANOnlineTimestampDirectVerticalArrayGenerator(CANDatagram[] array)
        {
            this.array = array;
        }

        /// <summary>
        /// Same blocked parallel fill as the delta time column, reading onlineTimestamp instead.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            var array = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numTasks = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, numTasks, (i) => {
                int starti = i * blockSize;
                int endi = Math.Min(count, starti + blockSize);
                for (int j = starti; j < endi; j++)
                {
                    array[j] = this.array[j].onlineTimestamp;
                }
            });
            return array;
        }

        public void UpdateValue(int index, object array)
        {
            double[] pArray = (double[])array;
            pArray[index] = this.array[index].onlineTimestamp;
        }
    }
}
