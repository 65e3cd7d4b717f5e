/*
 * Builds a column of CAN application timestamps as a Double array in parallel blocks, and later
 * rewrites single entries of it. The datagram array is held by reference, so both methods read its
 * current contents.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	public class CANApplicationTimestampDirectVerticalArrayGenerator: IArrayGenerator {
		CANDatagram[] array;

		public CANApplicationTimestampDirectVerticalArrayGenerator(CANDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new Double[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			// Ceiling division: count 2500 with block size 1000 gives 2 + 1 = 3 blocks.
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].applicationTimestamp;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (Double[]) array;
			array2[ index] = this.array[ index].applicationTimestamp;
		}
	}
}
