/*
 * Builds one typed column per property from arrays of FLX_PDU or FLX datagrams. Time, application
 * timestamp and identifier come through a decoder; sync bit, message status and cycle count come
 * straight from datagram fields. Each class offers CreateIndex, which allocates an array of length
 * cap and fills its first count slots block by block with Parallel.For. Each also offers
 * UpdateValue, which casts the array CreateIndex returned and rewrites one slot. Constructor
 * arguments are stored and read on every call, so later changes to elements of the datagram array
 * show up in later calls.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	/// <summary>
	/// UTC timestamp column read through the shared decoder for each datagram.
	/// </summary>
	public class FLX_PDUTimeVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUTimeVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			// DateTime slots past count stay default(DateTime), that is DateTime.MinValue, so a
			// reader must know count to tell them from real times.
			var array2 = new DateTime[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			// Blocks run concurrently, and every block calls the same dataInfo.
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				// Block i covers i*blockSize up to, but not including, the smaller of count and
				// the next block's start. For example, block 3 of size 500 with count 1800 covers
				// 1500 to 1799.
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = dataInfo.GetTime(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (DateTime[]) array;
			// Re-reads only this one datagram through the decoder and leaves every other slot as
			// it was.
			array2[ index] = dataInfo.GetTime(ref this.array[index]);
		}
	}

	/// <summary>
	/// Application timestamp as a Double, read through the decoder.
	/// </summary>
	public class FLX_PDUApplicationTimestampVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUApplicationTimestampVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new Double[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			// Uses the same ceiling division as the other builders: a remainder of even one
			// element adds a whole block.
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = dataInfo.GetApplicationTimestamp(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (Double[]) array;
			array2[ index] = dataInfo.GetApplicationTimestamp(ref this.array[index]);
		}
	}

	public class FLXSyncBitDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXSyncBitDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			// Boolean slots past count read false, which looks the same as a real cleared sync
			// bit.
			var array2 = new Boolean[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].syncBit;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (Boolean[]) array;
			array2[ index] = this.array[ index].syncBit;
		}
	}

	/// <summary>
	/// Message status column, read directly.
	/// </summary>
	public class FLXMessageStatusDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXMessageStatusDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new FLXMessageStatus[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					// Copies the enum field as is; no decoder is involved, so the slot holds
					// whatever the datagram stores.
					array2[j] = array[j].messageStatus;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (FLXMessageStatus[]) array;
			array2[ index] = this.array[index].messageStatus;
		}
	}

	/// <summary>
	/// Identifier column, decoded for each datagram.
	/// </summary>
	public class FLXIdentifierVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLXDatagramDecoder {
		FLXDatagram[] array;
		Decoder dataInfo;

		public FLXIdentifierVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new FLX_Identifier[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					// Each index is written by exactly one block, so the unsynchronised writes
					// into array2 never overlap.
					array2[j] = dataInfo.GetIdentifier(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (FLX_Identifier[]) array;
			array2[ index] = dataInfo.GetIdentifier(ref this.array[index]);
		}
	}

	public class FLXCycleCountDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXCycleCountDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			// Cycle count column as bytes; with count 0 no block runs and all cap slots remain 0.
			var array2 = new byte[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].cycleCount;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			// The cast throws InvalidCastException unless given a byte array, such as the one this
			// class's CreateIndex built.
			var array2 = (byte[]) array;
			array2[ index] = this.array[ index].cycleCount;
		}
	}
}
