using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	/// <summary>
	/// UTC timestamp column read through the shared decoder, with Prepare called right before the
	/// getter for each datagram.
	/// </summary>
	public class FLX_PDUTimeVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUTimeVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new DateTime[ cap];
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			// Blocks run concurrently, and every block calls Prepare on the same dataInfo.
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array[j].Prepare( dataInfo);
					array2[j] = dataInfo.GetTimeStampUtcValue();
				}
			});	
			return array2;
		}
	}

	/// <summary>
	/// Application timestamp as a Double, read through the decoder after Prepare.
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
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array[j].Prepare( dataInfo);
					array2[j] = dataInfo.GetApplicationTimestampValue();
				}
			});	
			return array2;
		}
	}

	/// <summary>
	/// Sync bit column, read directly. The slots beyond count stay false.
	/// </summary>
	public class FLXSyncBitDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXSyncBitDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new Boolean[ cap];
			int blockSize = 8192;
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

		/// <summary>
		/// The array argument must be the Boolean[] built by CreateIndex.
		/// </summary>
		public void UpdateValue( int index, System.Object array) {
			var array2 = (Boolean[]) array;
			array2[ index] = this.array[ index].syncBit;
		}
	}

	/// <summary>
	/// Message status column, read directly. It has no per-index update.
	/// </summary>
	public class FLXMessageStatusDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXMessageStatusDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new FLXMessageStatus[ cap];
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = array[j].messageStatus;
				}
			});	
			return array2;
		}
	}

	/// <summary>
	/// Identifier column, decoded after Prepare for each datagram.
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
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array[j].Prepare( dataInfo);
					array2[j] = dataInfo.GetIdValue();
				}
			});	
			return array2;
		}
	}

	/// <summary>
	/// Cycle count column, read directly as a byte per datagram.
	/// </summary>
	public class FLXCycleCountDirectVerticalArrayGenerator: IArrayGenerator {
		FLXDatagram[] array;

		public FLXCycleCountDirectVerticalArrayGenerator(FLXDatagram[] array) {
			this.array = array;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new byte[ cap];
			int blockSize = 8192;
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

		/// <summary>
		/// The array argument must be the byte[] from CreateIndex, and index must be below count.
		/// </summary>
		public void UpdateValue( int index, System.Object array) {
			var array2 = (byte[]) array;
			array2[ index] = this.array[ index].cycleCount;
		}
	}
}
