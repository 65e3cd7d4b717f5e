using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve time information from the gathered network datagrams.
     */
    public class FLXTimeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLXDatagramDecoder {
        private FLXDatagram[] array;
        private Decoder dataInfo;

        /// <summary>
        /// Constructs the FLXTimeVirtualVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagrams from which the time information should be retrieved.</param>
        /// <param name="dataInfo">The datagram decoder containing information about intercontrol calls corresponding to the network.</param>
        public FLXTimeVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting 
        /// the datagrams contained in the array from where the time information is retrieved.        
        /// </summary>
        /// <param name="cap">The capacity of the array from which the time information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing time information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Slots from count up to cap keep the default DateTime, so the column has the
            // capacity's length while only the first count entries hold decoded times.
            var array2 = new DateTime[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Ceiling division into 8192-entry blocks: count 20000 gives 2 full blocks plus 1
            // partial, so 3 work items; count 0 gives 0 and the loop body never runs.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Each block writes a disjoint index range of array2, so the parallel bodies need no
            // locking; the decoder must allow concurrent GetTime calls.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                // The last block stops at count, not at n + blockSize, so no datagram past count
                // is read.
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    array2[j] = dataInfo.GetTime(ref array[j]);
                }

            });

            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (DateTime[])array;
            array2[index] = dataInfo.GetTime(ref this.array[index]);
        }
    }
}
