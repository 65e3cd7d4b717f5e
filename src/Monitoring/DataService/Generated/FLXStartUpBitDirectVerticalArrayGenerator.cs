using System;
using System.Threading.Tasks;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve StartUpBit information from the FLXDatagram's without decoder method.
     */
    public class FLXStartUpBitDirectVerticalArrayGenerator : IArrayGenerator { 
        private FLXDatagram[] array;

        /// <summary>
        /// Constructs the FLXStartUpBitDirectVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagams from which the StartUpBit information should be retrieved.</param>
        public FLXStartUpBitDirectVerticalArrayGenerator(FLXDatagram[] array) {
            this.array = array;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting
        /// the datagrams contained in the array from where StartUpBit information is retrieved.
        /// </summary>
        /// <param name="cap">The capacity of the array from which the StartUpBit information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing StartUpBit information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Entries from count up to cap stay false until written, so the index is sized for the
            // whole buffer.
            var array2 = new bool[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Rounds count up to whole 8192-entry blocks: 8193 datagrams give 2 blocks, the second
            // covering only index 8192.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Blocks cover disjoint ranges, so parallel writes into array2 never overlap.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    // Reads the field straight from the datagram, with no decoder involved.
                    array2[j] = array[j].startUpBit;
                }

            });

            return array2;
        }

        /// <summary>
        /// This function is used to update the corresponding StartUpBit value in the provided array by extracting it from the datagram at the given index.
        /// </summary>
        /// <param name="index">Specifies the index in the array provided by the index creation and the datagram in the source array containing the new value.</param>
        /// <param name="array">The array in which the value should be updated.</param>
        public void UpdateValue(int index, object array) {
            // The caller must pass the bool[] that CreateIndex returned; any other array type
            // makes the cast throw InvalidCastException.
            var array2 = (bool[])array;
            // Index addresses both the source datagram and the column slot, so the two arrays must
            // stay aligned and index must be below both lengths.
            array2[index] = this.array[index].startUpBit;
        }
    }
}
