using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve Date information from the gathered network datagrams.
     */
    public class CANDateVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ICANDatagramDecoder {
        private CANDatagram[] array;
        private Decoder dataInfo;

        /// <summary>
        /// Constructs the CANDateVirtualVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagrams from which the date information should be retrieved.</param>
        /// <param name="dataInfo">The datagram decoder containing information about intercontrol calls corresponding to the network.</param>
        public CANDateVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting 
        /// the datagrams contained in the array from where the date information is retrieved.        
        /// </summary>
        /// <param name="cap">The capacity of the array from which the date information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing date information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Slots past count keep default(DateTime) because the array is sized by capacity.
            var array2 = new DateTime[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Work items are 8192-entry blocks rounded up; count 0 yields none.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Per-block ranges never overlap, so GetDate may run on several threads at once
            // without locking.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                // The last block ends at count rather than at the block boundary.
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    array2[j] = dataInfo.GetDate(ref array[j]);
                }

            });

            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (DateTime[])array;
            array2[index] = dataInfo.GetDate(ref this.array[index]);
        }
    }
}
