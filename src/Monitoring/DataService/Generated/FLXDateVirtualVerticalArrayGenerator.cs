/*
 * Builds value columns of FlexRay datagrams: the date, derived through a decoder, and the null
 * frame bit, read directly from each datagram. CreateIndex fills a new array of cap entries for
 * the first count slots in parallel blocks, and UpdateValue rewrites a single slot of that array
 * when the datagram at the same index changes.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using System;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using System.Linq;
using System.Threading.Tasks;
// This is generated code. Do not modify directly

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Derives the date of each datagram through the decoder.
    /// </summary>
    public class FLXDateVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLXDatagramDecoder
    {
        FLXDatagram[] array;
        /// <summary>
        /// The decoder derives values that are not stored as fields in the datagram.
        /// </summary>
        Decoder dataInfo;

        public FLXDateVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var array = new System.DateTime[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // One task per block of PARALLEL_BLOCK_SIZE datagrams, with the last block cut short
            // at count; slots from count up to cap stay at DateTime's default value.
            int numTasks = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, numTasks, (i) => {
                int starti = i * blockSize;
                int endi = Math.Min(count, starti + blockSize);
                for (int j = starti; j < endi; j++)
                {
                    // The datagram is passed by ref, so the decoder reads the buffer element
                    // directly and not a copy of the struct.
                    array[j] = dataInfo.GetDate(ref this.array[j]);
                }
            });
            return array;
        }

        /// <summary>
        /// The array argument must be the DateTime[] built by CreateIndex for the same buffer.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (System.DateTime[])array;
            array2[index] = dataInfo.GetDate(ref this.array[index]);
        }
    }

    public class FLXNullFrameBitDirectVerticalArrayGenerator : IArrayGenerator
    {
        FLXDatagram[] array;

        public FLXNullFrameBitDirectVerticalArrayGenerator(FLXDatagram[] array)
        {
            this.array = array;
        }

        public object CreateIndex(int cap, int count)
        {
            // The null frame bit is a field of the datagram, so it is read directly without a
            // decoder; unfilled slots stay false.
            var array = new bool[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numTasks = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, numTasks, (i) => {
                int starti = i * blockSize;
                int endi = Math.Min(count, starti + blockSize);
                for (int j = starti; j < endi; j++)
                {
                    array[j] = this.array[j].nullFrameBit;
                }
            });
            return array;
        }

        /// <summary>
        /// Rewrites one slot after the datagram at that index has been replaced in the buffer.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            bool[] pArray = (bool[])array;
            pArray[index] = this.array[index].nullFrameBit;
        }
    }
}
