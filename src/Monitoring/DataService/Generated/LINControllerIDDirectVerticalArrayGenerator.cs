/*
 * Builds LIN columns straight from datagram fields: controller ID as bytes and checksum mode as
 * ChecksumMode values. CreateIndex fills the first count of cap slots in parallel blocks of
 * PARALLEL_BLOCK_SIZE. UpdateValue overwrites one slot of the array it returned.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	public class LINControllerIDDirectVerticalArrayGenerator: IArrayGenerator {
		LINDatagram[] array;

		public LINControllerIDDirectVerticalArrayGenerator(LINDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			// Length cap may exceed count, and the extra slots keep 0 until UpdateValue writes
			// them. count must not exceed the datagram array's length.
			var array2 = new byte[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].controllerID;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (byte[]) array;
			array2[ index] = this.array[ index].controllerID;
		}
	}


	/// <summary>
	/// Checksum mode column.
	/// </summary>
	public class LINChecksumModeDirectVerticalArrayGenerator: IArrayGenerator {
		LINDatagram[] array;

		public LINChecksumModeDirectVerticalArrayGenerator(LINDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new ChecksumMode[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					// Copies the enum field unchanged.
					array2[j] = array[j].checksumMode;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			// Any object other than a ChecksumMode array makes this cast throw
			// InvalidCastException.
			var array2 = (ChecksumMode[]) array;
			array2[ index] = this.array[index].checksumMode;
		}
	}
}
