using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
	/// <summary>
	/// PDU message status, read through the decoder after Prepare loads each datagram.
	/// </summary>
	public class FLX_PDUMessageStatusVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUMessageStatusVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new FLXMessageStatus[ cap];
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			// All blocks share the single dataInfo instance, with Prepare and then the getter
			// called for each element.
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array[j].Prepare( dataInfo);
					array2[j] = dataInfo.GetMessageStatusValue();
				}
			});	
			return array2;
		}
	}

	/// <summary>
	/// Data length code column. Only the indices below count are decoded; the rest stay 0.
	/// </summary>
	public class FLX_PDUDataLengthCodeVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUDataLengthCodeVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new Byte[ cap];
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array[j].Prepare( dataInfo);
					array2[j] = dataInfo.GetDataLengthCodeValue();
				}
			});	
			return array2;
		}
	}

	/// <summary>
	/// Display color for each PDU, taken from the decoder.
	/// </summary>
	public class FLX_PDUColorVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUColorVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new DisplayColor[ cap];
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array[j].Prepare( dataInfo);
					array2[j] = dataInfo.GetColorValue();
				}
			});	
			return array2;
		}
	}

	/// <summary>
	/// Channel column, decoded for each PDU. The slots beyond count keep the default FLXChannel
	/// value.
	/// </summary>
	public class FLX_PDUChannelVirtualVerticalArrayGenerator<Decoder>: IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
		FLX_PDUDatagram[] array;
		Decoder dataInfo;

		public FLX_PDUChannelVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
			this.array = array;
			this.dataInfo = dataInfo;
		}
		
		public object CreateIndex(int cap, int count) {
			var array2 = new FLXChannel[ cap];
			int blockSize = 8192;
			var blockcount = count / blockSize + ((count % blockSize) > 0 ? 1 : 0); 
			Parallel.For(0, blockcount, i => {
				int i0 = i * blockSize;
				int ie = System.Math.Min(count,i0 + blockSize );
				for( int j = i0; j < ie; j++) {
					array[j].Prepare( dataInfo);
					array2[j] = dataInfo.GetChannelValue();
				}
			});	
			return array2;
		}
	}	
}
