/*
 * Builds LIN columns for id (bytes) and frame status (FrameStatus values) by reading datagram
 * fields directly. CreateIndex fills slots 0 to count-1 of a new array of length cap across
 * parallel blocks. UpdateValue rewrites one slot of that array from the datagram at the same
 * index.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	public class LINIdDirectVerticalArrayGenerator: IArrayGenerator {
		LINDatagram[] array;

		public LINIdDirectVerticalArrayGenerator(LINDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new byte[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			// count 0 gives no blocks; count 1 with any block size gives 0 + 1 = 1 block.
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].id;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			// index must fall inside both the given array and the datagram array, or the access
			// throws IndexOutOfRangeException.
			var array2 = (byte[]) array;
			array2[ index] = this.array[ index].id;
		}
	}

	/// <summary>
	/// Frame status column.
	/// </summary>
	public class LINFrameStatusDirectVerticalArrayGenerator: IArrayGenerator {
		LINDatagram[] array;

		public LINFrameStatusDirectVerticalArrayGenerator(LINDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new FrameStatus[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].frameStatus;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (FrameStatus[]) array;
			array2[ index] = this.array[index].frameStatus;
		}
	}
}
