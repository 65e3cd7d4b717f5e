using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve Date information from the gathered network datagrams.
     */
    public class LINDateVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder {
        private LINDatagram[] array;
        private Decoder dataInfo;

        /// <summary>
        /// Constructs the LINDateVirtualVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagrams from which the date information should be retrieved.</param>
        /// <param name="dataInfo">The datagram decoder containing information about intercontrol calls corresponding to the network.</param>
        public LINDateVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo) {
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
            // Entries from count to cap keep default(DateTime), so only the first count slots hold
            // decoded dates.
            var array2 = new DateTime[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Work items are whole or partial 8192-entry blocks; count 0 gives no work and an
            // all-default array.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Blocks write disjoint ranges; the decoder's GetDate must tolerate calls from several
            // threads at once.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                // The final block is clipped at count so no datagram past count is read.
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
