using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve BusStatus information from the CANDatagram's without decoder method.
     */
    public class CANBusStatusDirectVerticalArrayGenerator : IArrayGenerator { 
        private CANDatagram[] array;

        /// <summary>
        /// Constructs the CANBusStatusDirectVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagams from which the BusStatus information should be retrieved.</param>
        public CANBusStatusDirectVerticalArrayGenerator(CANDatagram[] array) {
            this.array = array;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting
        /// the datagrams contained in the array from where BusStatus information is retrieved.
        /// </summary>
        /// <param name="cap">The capacity of the array from which the BusStatus information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing BusStatus information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Unfilled slots from count to cap hold the BusStatus default value.
            var array2 = new BusStatus[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Block count rounded up: count 40000 gives 5 blocks, the last holding 7232 entries.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Disjoint ranges per block make the parallel copies independent.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    // The value is copied straight from the datagram field, with no decoder
                    // involved.
                    array2[j] = array[j].busStatus;
                }

            });

            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (BusStatus[])array;
            array2[index] = this.array[index].busStatus;
        }
    }
}
