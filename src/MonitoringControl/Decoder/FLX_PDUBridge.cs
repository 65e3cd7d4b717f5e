/*
 * Answers questions about the PDUs inside a FlexRay datagram, and about their signals. Each query
 * turns the datagram into a key string through the internal frame decoder, then asks the external
 * coding library for counts or raw PDU bytes under that key. The public methods are thin wrappers
 * that fix the PDUType: Static and Mux for PDUs at frame level, MuxStatic for the static part of a
 * mux PDU, and Dynamic for sub-PDUs chosen by mux index plus sub-index. Signal extraction also
 * looks up the PDU definition through the internal PDU decoder and passes raw bytes and a status
 * colour to the signal decoder.
 */
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Submarine;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusCodingLib.FlexRay;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusCodingLib;


namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
	#region -- class FLX_PDUBridge

	/// <summary>Bridges FlexRay frames to the PDUs they contain and to the signals contained within these PDUs.</summary>
	public class FLX_PDUBridge : IFLX_PDUBridge
	{
		#region -- members


		/// <summary>
		/// Turns raw PDU bytes into Signal values; only GetSignalData uses it.
		/// </summary>
		FLX_PDUSignalDecoder signalDecoder;

		/// <summary>
		/// Maps a frame identifier to the key string used for every lookup in the external coding
		/// library.
		/// </summary>
		FLXDatagramInternalDecoder internalFLXDecoder;//Der Decoder Service
		/// <summary>
		/// Supplies PDU counts, signal counts, raw PDU bytes and the active dynamic index.
		/// </summary>
		IFlxDecoding externalDecoding = null; //CodingLib

		/// <summary>
		/// Resolves a PDU-level identifier to the IBusLPDU definition that is passed on to the
		/// signal decoder.
		/// </summary>
		FLX_PDUDatagramInternalDecoder internalPDUDecoder;

		/// <summary>
		/// Only stores the collaborators; no key or PDU is resolved until a query method runs.
		/// </summary>
		public FLX_PDUBridge(ref FLX_PDUSignalDecoder signalDecoder, IFlxDecoding externalDecoding, ref FLXDatagramInternalDecoder internalFlxDecoder,ref FLX_PDUDatagramInternalDecoder internalPduDecoder)
        {
			this.signalDecoder = signalDecoder;
			internalPDUDecoder = internalPduDecoder;
            internalFLXDecoder = internalFlxDecoder;
            this.externalDecoding = externalDecoding;
        }

        #region -- extract functions


        public int GetPDUCount(ref FLXDatagram d)
        {
            // The index 0 has no effect here, because the private overload uses pduIndex only for
            // MuxStatic and Dynamic.
            return GetPDUCount(ref d, PDUType.Static, 0);
        }

        /// <summary>
        /// Takes a Reference wrapper instead of a ref parameter because each FLX_PDUDatagram it
        /// creates keeps the wrapper d.
        /// </summary>
        public FLX_PDUDatagram[] GetPDUs(Reference<FLXDatagram> d)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d.value);
            // An empty key gives an empty array, because GetMainPDUDatas counts through
            // GetPDUCount, which returns 0 for that case.
            return GetMainPDUDatas(d, internalFLXDecoder.GetKey(ref idtf), PDUType.Static);
        }

        public int GetSignalCountForPDU(ref FLXDatagram d, byte pduIndex)
        {
            return GetSignalCountForPDU(ref d, PDUType.Static, pduIndex, 0);
        }

        public Signal[] GetSignalsForPDU(ref FLXDatagram d, byte pduIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);
            return GetSignalData(ref d, idtf, PDUType.Static, pduIndex, 0);

        }
        #endregion

        public int GetMuxPDUCount(ref FLXDatagram d)
        {
            return GetPDUCount(ref d, PDUType.Mux, 0);
        }

        public FLX_PDUDatagram[] GetMuxPDUs(Reference<FLXDatagram> d)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d.value);
            return GetMainPDUDatas(d, internalFLXDecoder.GetKey(ref idtf), PDUType.Mux);
        }


        public int GetSignalCountForMuxPDU(ref FLXDatagram d, byte pduIndex)
        {
            return GetSignalCountForPDU(ref d, PDUType.Mux, pduIndex, 0);
        }

        public Signal[] GetSignalsForMuxPDU(ref FLXDatagram d, byte pduIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);
            return GetSignalData(ref d, idtf, PDUType.Mux, pduIndex, 0);
        }




        /// <summary>
        /// Counts the MuxStatic sub-PDUs of the mux PDU at pduIndex; a count of 0, which is also
        /// returned when the frame has no key, gives false.
        /// </summary>
        public bool HasStaticPDUForMuxPDU(ref FLXDatagram d, byte pduIndex)
        {
            int staticPDUCount = GetPDUCount(ref d, PDUType.MuxStatic, pduIndex);

            return staticPDUCount > 0;
        }

        public FLX_PDUDatagram GetStaticPDUForMuxPDU(Reference<FLXDatagram> d, byte muxPDUIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d.value);
            string key = internalFLXDecoder.GetKey(ref idtf);
            return GetPDUData(d, key, PDUType.MuxStatic, muxPDUIndex, 0);
        }


        public int GetSignalCountForStaticPDU(ref FLXDatagram d, byte muxPDUIndex)
        {
            return GetSignalCountForPDU(ref d, PDUType.MuxStatic, muxPDUIndex, 0);
        }

        public Signal[] GetSignalsForStaticPDU(ref FLXDatagram d, byte muxPDUIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);
            return GetSignalData(ref d, idtf, PDUType.MuxStatic, muxPDUIndex, 0);
        }



        
        /// <summary>
        /// subIndex picks which dynamic sub-PDU of the mux PDU to extract;
        /// GetDynamicPDUIndexFromFrame gives the one that is currently active.
        /// </summary>
        public FLX_PDUDatagram GetDynamicPDUForMuxPDU(Reference<FLXDatagram> d, byte muxPDUIndex, byte subIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d.value);
            string key = internalFLXDecoder.GetKey(ref idtf);

            return GetPDUData(d, key, PDUType.Dynamic, muxPDUIndex, subIndex);
        }

        /// <summary>Determines the index of the dynamic pdu the flx datagram.</summary>
        public int GetDynamicPDUIndexFromFrame(ref FLXDatagram d, byte muxPDUIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);


            string key = internalFLXDecoder.GetKey(ref idtf);

            byte[] rawPDUBytes;
            // Extracts the whole mux PDU (type Mux, sub-index 0), so that the external library can
            // tell from its bytes which dynamic sub-PDU is active.
            GetPDURawBytesFromFrame(key, d.rawBytes, PDUType.Mux, muxPDUIndex, 0,out rawPDUBytes);

            return externalDecoding.IndexOfActiveDynMuxLPDU(key, rawPDUBytes, muxPDUIndex);
        }

        /// <summary>Gets the dynamic pdu count for the mux pdu.</summary>
        public int GetDynamicPDUCountForMuxPDU(ref FLXDatagram d, byte muxPDUIndex)
        {
            // Counts Dynamic sub-PDUs within the mux PDU at muxPDUIndex, not within the whole
            // frame.
            return GetPDUCount(ref d, PDUType.Dynamic, muxPDUIndex);
        }

        public int GetSignalCountForDynamicPDU(ref FLXDatagram d, byte muxPDUIndex, byte dynamicPDUIndex)
        {
            return GetSignalCountForPDU(ref d, PDUType.Dynamic, muxPDUIndex, dynamicPDUIndex);
        }

        public Signal[] GetSignalsForDynamicPDU(ref FLXDatagram d, byte muxPDUIndex, byte dynamicPDUIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);
           return GetSignalData(ref d, idtf, PDUType.Dynamic, muxPDUIndex, dynamicPDUIndex);
        }

        #endregion

        #region -- private functions

        /// <summary>
        /// The single path through which raw PDU bytes are cut out of a frame payload by the
        /// external library.
        /// </summary>
        private void GetPDURawBytesFromFrame(string key, byte[] framePayload, PDUType type, byte pduIndex, byte subPDUIndex, out byte[] pduRawBytes)
        {
           externalDecoding.GetPDURawBytes(key, framePayload, type, pduIndex,subPDUIndex,out pduRawBytes);
        }

        private int GetPDUCount(ref FLXDatagram d, PDUType type, byte pduIndex)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);
            string key = internalFLXDecoder.GetKey(ref idtf);

            // Frames without a key report 0 and do not query the library.
            if (!key.IsNotNullOrEmpty())
                return 0;


            // Static and Mux PDUs are counted per frame, so pduIndex is ignored for them; any
            // other type is counted inside the mux PDU at pduIndex.
            switch(type)
            {
                case PDUType.Static:
                case PDUType.Mux:
                    return externalDecoding.GetPDUsInFrameCount(key,type);

                default:
                    return externalDecoding.GetSubPDUsInMuxPDUCount(key, type, pduIndex);
            }

            
        }

        private FLX_PDUDatagram[] GetMainPDUDatas(Reference<FLXDatagram> d, string key,PDUType pduType)
        {
            // Recomputes the key from the datagram; for example, a count of 3 builds PDUs at
            // indices 0, 1 and 2, each with sub-index 0.
            int pduCount = GetPDUCount(ref d.value, pduType, 0);

            FLX_PDUDatagram[] pduDatas = new FLX_PDUDatagram[pduCount];

            for (int d_idx = 0; d_idx < pduCount; d_idx++)
            {
                pduDatas[d_idx] = GetPDUData(d, key, pduType, (byte)d_idx, 0);
            }

            return pduDatas;

        }

        /// <summary>
        /// Builds one PDU datagram from its position (index, sub-index, type), its extracted bytes
        /// and the frame reference it came from.
        /// </summary>
        private FLX_PDUDatagram GetPDUData(Reference<FLXDatagram> d, string key, PDUType pduType, byte pduIndex, byte subPDUIndex)
        {
            byte[] pduRawBytes;
            GetPDURawBytesFromFrame(key, d.value.rawBytes, pduType, pduIndex,subPDUIndex ,out pduRawBytes);

            return new FLX_PDUDatagram(pduIndex, subPDUIndex, pduType, pduRawBytes, d);
        }

        private Signal[] GetSignalData(ref FLXDatagram d, FLX_InternalIdentifier idtf, PDUType type, byte pduIndex, byte subPDUIndex)
        {
            // The key is resolved from the identifier passed in, so the caller and this method
            // address the same frame.
            string key = internalFLXDecoder.GetKey(ref idtf);
            byte[] pduRawBytes;
            GetPDURawBytesFromFrame(key, d.rawBytes, type, pduIndex, subPDUIndex, out pduRawBytes);

            // Combines the frame identifier with the PDU position and type, so the PDU decoder and
            // the signal decoder look up the same PDU.
            FLX_PDU_InternalIdentifier PDUIdtf = new FLX_PDU_InternalIdentifier(idtf, pduIndex, subPDUIndex, type);
            IBusLPDU pdu = internalPDUDecoder.GetPDU(ref PDUIdtf);

            return signalDecoder.GetSignals(ref PDUIdtf, ref d, pduRawBytes,pdu, GetColor(ref d));
        }

        /// <summary>
        /// Returns Green for an Active message and Red for any other status; the colour goes with
        /// every signal decoded from the frame.
        /// </summary>
        private DisplayColor GetColor(ref FLXDatagram datagram)
        {
            if (datagram.messageStatus == FLXMessageStatus.Active)
                return DisplayColor.Green;

            return DisplayColor.Red;
        }

        private int GetSignalCountForPDU(ref FLXDatagram d, PDUType type, byte pduIndex, byte subPDUIndex)
        {
  
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);
   
            string key = internalFLXDecoder.GetKey(ref idtf);


            // Same empty-key guard as GetPDUCount, but here pduIndex and subPDUIndex are passed on
            // for every PDU type.
            if (!key.IsNotNullOrEmpty())
                return 0;
              
            return externalDecoding.GetPDUSignalCount(key, type, pduIndex, subPDUIndex);
        }

        #endregion
    }

	#endregion
}
