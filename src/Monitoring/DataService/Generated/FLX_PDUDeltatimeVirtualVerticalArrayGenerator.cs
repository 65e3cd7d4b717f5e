/*
 * Builds value columns for FlexRay PDUs whose values come from a decoder rather than from the PDU
 * fields: the delta time and the payload preamble bit. CreateIndex allocates an array of cap
 * entries and fills the first count in parallel blocks of PARALLEL_BLOCK_SIZE, each task covering
 * its own disjoint range. UpdateValue recomputes one slot of that same array when the PDU at that
 * index is rewritten.
 */
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using System.Linq;
using System.Threading.Tasks;
// This is generated code. Do not modify directly

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Derives the delta time of each PDU through the decoder.
    /// </summary>
    public class FLX_PDUDeltatimeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        FLX_PDUDatagram[] array;
        /// <summary>
        /// The decoder computes the value from each PDU, so the fields shared through the PDU's
        /// source frame can enter the result.
        /// </summary>
        Decoder dataInfo;

        public FLX_PDUDeltatimeVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            var array = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Ceiling division: a count one past a whole number of blocks adds a last task for
            // that single PDU, and a count of 0 starts no task.
            int numTasks = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, numTasks, (i) => {
                int starti = i * blockSize;
                int endi = Math.Min(count, starti + blockSize);
                for (int j = starti; j < endi; j++)
                {
                    // Passing the element by ref lets the decoder read the buffer slot without
                    // copying the struct.
                    array[j] = dataInfo.GetDeltatime(ref this.array[j]);
                }
            });
            return array;
        }

        /// <summary>
        /// The array must be the double[] created by CreateIndex for this buffer, or the cast
        /// throws.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetDeltatime(ref this.array[index]);
        }
    }

    /// <summary>
    /// Derives the payload preamble bit of each PDU through the decoder.
    /// </summary>
    public class FLX_PDUPayloadPreambleBitVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        FLX_PDUDatagram[] array;
        Decoder dataInfo;

        public FLX_PDUPayloadPreambleBitVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        public object CreateIndex(int cap, int count)
        {
            // Slots from count up to cap stay false until UpdateValue writes them.
            var array = new bool[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int numTasks = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, numTasks, (i) => {
                int starti = i * blockSize;
                int endi = Math.Min(count, starti + blockSize);
                for (int j = starti; j < endi; j++)
                {
                    array[j] = dataInfo.GetPayloadPreambleBit(ref this.array[j]);
                }
            });
            return array;
        }

        /// <summary>
        /// Recomputes one bit through the decoder after the PDU at that index changes.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (bool[])array;
            array2[index] = dataInfo.GetPayloadPreambleBit(ref this.array[index]);
        }
    }
}
