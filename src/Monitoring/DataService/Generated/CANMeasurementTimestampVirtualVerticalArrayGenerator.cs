using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve Measurement Timestamp information from the gathered network datagrams.
     */
    public class CANMeasurementTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ICANDatagramDecoder { 
        private CANDatagram[] array;
        private Decoder dataInfo;

        /// <summary>
        /// Constructs the CANMeasurementTimestampVirtualVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagrams from which the Measurement Timestamp information should be retrieved.</param>
        /// <param name="dataInfo">The datagram decoder containing information about intercontrol calls corresponding to the network.</param>
        public CANMeasurementTimestampVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting 
        /// the datagrams contained in the array from where the Measurement Timestamp information is retrieved.        
        /// </summary>
        /// <param name="cap">The capacity of the array from which the Measurement Timestamp information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing Measurement Timestamp information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Entries from count to cap remain 0.0, which cannot be told apart from a decoded zero
            // timestamp.
            var array2 = new double[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Ceiling division into 8192-entry blocks: count 8191 gives 1 block, count 8192 gives
            // 1, count 8193 gives 2.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Blocks own disjoint ranges, so parallel writes are independent;
            // GetMeasurementTimestamp must allow concurrent calls.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                // The end is clipped at count so a partial last block reads nothing beyond the
                // filled datagrams.
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    array2[j] = dataInfo.GetMeasurementTimestamp(ref array[j]);
                }

            });

            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetMeasurementTimestamp(ref this.array[index]);
        }
    }
}
