/*
 * Builds decoder-backed columns for FLX_PDU datagrams: message status, data length code, display
 * color and channel, each as an array of the matching type. CreateIndex fills the first count
 * slots in parallel blocks through the stored decoder and returns the array as object. UpdateValue
 * recomputes one slot of such an array. The datagram array and the decoder given to the
 * constructor are shared by both methods and by every parallel block.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	/// <summary>
	/// PDU message status, read through the decoder for each datagram.
	/// </summary>
	public class FLX_PDUMessageStatusVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUMessageStatusVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			// Enum slots past count keep the enum's default, the value 0, whether or not that is a
			// named member.
			var array2 = new FLXMessageStatus[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			// Rounds up so that a partial last block still runs: count 10 with block size 4 gives
			// 2 + 1 = 3 blocks, covering 0-3, 4-7 and 8-9.
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			// All blocks share the single dataInfo instance, with the getter called for each element.
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					// Passing the element by ref hands the decoder the array slot itself rather
					// than a copy of the element.
					array2[j] = dataInfo.GetMessageStatus(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			// Only a FLXMessageStatus array is accepted; any other object makes this cast throw
			// InvalidCastException.
			var array2 = (FLXMessageStatus[]) array;
			array2[ index] = dataInfo.GetMessageStatus(ref this.array[index]);
		}
	}

	public class FLX_PDUDataLengthCodeVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUDataLengthCodeVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			// Byte column: each slot holds GetDataLengthCode's result as returned.
			var array2 = new Byte[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = dataInfo.GetDataLengthCode(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (Byte[]) array;
			array2[ index] = dataInfo.GetDataLengthCode(ref this.array[index]);
		}
	}

	public class FLX_PDUColorVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUColorVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new DisplayColor[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = dataInfo.GetColor(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (DisplayColor[]) array;
			// An index at or past the length of either array throws IndexOutOfRangeException;
			// nothing else checks it.
			array2[ index] = dataInfo.GetColor(ref this.array[index]);
		}
	}

	public class FLX_PDUChannelVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUChannelVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new FLXChannel[ cap];
			int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array2[j] = dataInfo.GetChannel(ref array[j]);
				}
			});	
			return array2;
		}

		public void UpdateValue( int index, System.Object array) {
			var array2 = (FLXChannel[]) array;
			array2[ index] = dataInfo.GetChannel(ref this.array[index]);
		}
	}	
}
