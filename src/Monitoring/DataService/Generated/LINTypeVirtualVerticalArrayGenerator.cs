/*
 * Builds and maintains the LIN Type column. The generator keeps the datagram array and a decoder.
 * CreateIndex fills a LINType array of length cap by calling the decoder's GetType for the first
 * count datagrams in parallel blocks, and UpdateValue recomputes one entry of that array after a
 * datagram changes.
 */
using System;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    public partial class LINTypeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: ILINDatagramDecoder {
         
        private LINDatagram[] array;
        private Decoder dataInfo;

        public LINTypeVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object CreateIndex(int cap, int count) {
            torneTec.BusNavigator.Monitoring.DataService.Data.LINType[] array2  = new torneTec.BusNavigator.Monitoring.DataService.Data.LINType[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			// Blocks cover disjoint index ranges, so no locking is needed, but GetType is called
			// from several threads at once. Slots from count to cap - 1 keep the enum's zero
			// value.
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetType(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (torneTec.BusNavigator.Monitoring.DataService.Data.LINType[])array;
            array2[index] = dataInfo.GetType(ref this.array[index]);
        }
    }
  
}
