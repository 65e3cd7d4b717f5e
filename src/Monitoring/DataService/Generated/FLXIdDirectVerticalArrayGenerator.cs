using System;
using System.Threading.Tasks;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve Id information from the FLXDatagram's without decoder method.
     */
    public class FLXIdDirectVerticalArrayGenerator : IArrayGenerator { 
        private FLXDatagram[] array;

        /// <summary>
        /// Constructs the FLXIdDirectVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagams from which the Id information should be retrieved.</param>
        public FLXIdDirectVerticalArrayGenerator(FLXDatagram[] array) {
            this.array = array;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting
        /// the datagrams contained in the array from where Id information is retrieved.
        /// </summary>
        /// <param name="cap">The capacity of the array from which the Id information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing Id information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Positions from count up to cap stay 0 until filled, keeping the column as long as
            // the buffer capacity.
            var array2 = new ushort[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Block count by ceiling division: count 16384 gives exactly 2 blocks, count 16385
            // gives 3.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Each work item owns one 8192-entry range, so concurrent writes into array2 never
            // touch the same slot.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    array2[j] = array[j].id;
                }

            });

            return array2;
        }

        /// <summary>
        /// This function is used to update the corresponding Id value in the provided array by extracting it from the datagram at the given index.
        /// </summary>
        /// <param name="index">Specifies the index in the array provided by the index creation and the datagram in the source array containing the new value.</param>
        /// <param name="array">The array in which the value should be updated.</param>
        public void UpdateValue(int index, object array) {
            // The array must be the ushort[] built by CreateIndex; any other type makes the cast
            // throw.
            var array2 = (ushort[])array;
            // Source datagram and column entry share the same index, so only that single slot is
            // refreshed.
            array2[index] = this.array[index].id;
        }
    }
}
