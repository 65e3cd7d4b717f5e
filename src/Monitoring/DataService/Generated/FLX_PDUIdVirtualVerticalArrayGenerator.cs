/*
 * Turns arrays of FLX_PDU or FLX datagrams into one typed column per property. Each class pairs a
 * parallel CreateIndex, which builds the whole column, with an UpdateValue that rewrites one
 * entry. The Direct classes copy a field straight from each datagram. The Virtual classes are
 * generic over a decoder type: they ask the decoder for the value and pass it the element by
 * reference. A caller creates the column with CreateIndex and later passes the returned object
 * back to UpdateValue, which casts it to the element type that the same class allocated. The
 * datagram array and the decoder come from the constructor and are shared by every call.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	public class FLX_PDUIdVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUIdVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			// Length is cap, not count: slots from count up to cap keep 0 until UpdateValue fills
			// them. cap must be at least count, and count at most the datagram array's length, or
			// the loop throws IndexOutOfRangeException.
			var array2 = new UInt16[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			// When count is 0, blockcount is 0, no block runs, and the returned array holds only
			// zeros.
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				// Clamps the last block: with count 2500 and block size 1000, block 2 covers 2000
				// to 2499 only. Blocks write disjoint index ranges, so writes into array2 never
				// overlap.
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					// All parallel blocks use the same dataInfo instance.
					array2[j] = dataInfo.GetId(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			// Throws InvalidCastException unless given a UInt16 array, such as the one CreateIndex
			// returns. index must lie below both that array's length and the datagram array's
			// length.
			var array2 = (UInt16[]) array;
			array2[ index] = dataInfo.GetId(ref this.array[index]);
		}
	}

	public class FLX_PDUCrcHeaderVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUCrcHeaderVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new UInt16[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = dataInfo.GetCrcHeader(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (UInt16[]) array;
			array2[ index] = dataInfo.GetCrcHeader(ref this.array[index]);
		}
	}

	public class FLXRawBytesDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXRawBytesDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			// Stores the datagrams' own byte-array references, so the column and the datagrams
			// share the same bytes. Slots past count stay null.
			var array2 = new byte[ cap][];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].rawBytes;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (byte[][]) array;
			array2[ index] = this.array[ index].rawBytes;
		}
	}

	public class FLXNameVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLXDatagramDecoder {
		FLXDatagram[] array;
		Decoder dataInfo;

		public FLXNameVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			// Slots from count to cap stay null; GetName's result for each datagram is stored as
			// returned.
			var array2 = new string[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = dataInfo.GetName(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (string[]) array;
			array2[ index] = dataInfo.GetName(ref this.array[index]);
		}
	}

	public class FLXCrcHeaderDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXCrcHeaderDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new UInt16[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].crcHeader;
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (UInt16[]) array;
			array2[ index] = this.array[ index].crcHeader;
		}
	}

	public class CANIdDirectVerticalArrayGenerator: IArrayGenerator {
		CANDatagram[] array;

		public CANIdDirectVerticalArrayGenerator(CANDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new UInt32[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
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
			var array2 = (UInt32[]) array;
			array2[ index] = this.array[ index].id;
		}
	}
}
