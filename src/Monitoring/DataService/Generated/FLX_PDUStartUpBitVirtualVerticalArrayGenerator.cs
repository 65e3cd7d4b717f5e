using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve StartUpBit information from the gathered network datagrams.
     */
    public class FLX_PDUStartUpBitVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder { 
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        /// <summary>
        /// Constructs the FLX_PDUStartUpBitVirtualVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagrams from which the StartUpBit information should be retrieved.</param>
        /// <param name="dataInfo">The datagram decoder containing information about intercontrol calls corresponding to the network.</param>
        public FLX_PDUStartUpBitVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting 
        /// the datagrams contained in the array from where the StartUpBit information is retrieved.        
        /// </summary>
        /// <param name="cap">The capacity of the array from which the StartUpBit information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing StartUpBit information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Entries from count to cap stay false, so unfilled capacity reads as false.
            var array2 = new bool[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Blocks of 8192 rounded up: count 24577 gives 4 blocks, the last holding a single
            // datagram.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Each parallel body fills only its own range; GetStartUpBit must be callable from
            // several threads at once.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                // The last block is cut at count so datagrams past it are never decoded.
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    array2[j] = dataInfo.GetStartUpBit(ref array[j]);
                }

            });

            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (bool[])array;
            array2[index] = dataInfo.GetStartUpBit(ref this.array[index]);
        }
    }
}
