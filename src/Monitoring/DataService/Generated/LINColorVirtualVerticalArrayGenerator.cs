using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Threading.Tasks;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /** 
     * This generated class is used to retrieve Color information from the gathered network datagrams.
     */
    public class LINColorVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder {
        private LINDatagram[] array;
        private Decoder dataInfo;

        /// <summary>
        /// Constructs the LINColorVirtualVerticalArrayGenerator.
        /// </summary>
        /// <param name="array">The array of datagrams from which the color information should be retrieved.</param>
        /// <param name="dataInfo">The datagram decoder containing information about intercontrol calls corresponding to the network.</param>
        public LINColorVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// This function is used to process the server-side experiment bus simulation buffer's data by visiting 
        /// the datagrams contained in the array from where the color information is retrieved.        
        /// </summary>
        /// <param name="cap">The capacity of the array from which the color information is read.</param>
        /// <param name="count">The amount of datagrams in the array.</param>
        /// <returns>An array containing color information extracted from the experiment bus simulation buffer's data.</returns>
        public object CreateIndex(int cap, int count) {
            // Slots past count keep the enum default value (zero), not a decoded color.
            var array2 = new DisplayColor[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Ceiling division: count 10000 gives 2 blocks of 8192 and 1808 entries.
            int work = count / blockSize + (count % blockSize > 0 ? 1 : 0);

            // Disjoint per-block ranges let GetColor run in parallel without locking, provided the
            // decoder allows concurrent calls.
            Parallel.For(0, work, i => {
                var n = i * blockSize;
                // The block end is capped at count so only filled datagrams are decoded.
                var m = Math.Min(count, n + blockSize);

                for (var j = n; j < m; j++) {
                    array2[j] = dataInfo.GetColor(ref array[j]);
                }

            });

            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (DisplayColor[])array;
            array2[index] = dataInfo.GetColor(ref this.array[index]);
        }
    }
}
