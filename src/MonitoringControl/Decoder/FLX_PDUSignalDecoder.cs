/*
 * Decodes the signals of one FlexRay PDU into display Signal records. The frame identifier is
 * turned into a key by the internal decoder, and that key is passed to the external decoding both
 * to load the PDU's raw bytes and to report how many signals the PDU has. Icon flags are built
 * from the frame's monitoring state, its startup and sync bits and the PDU type, and are shared by
 * every decoded signal. Each signal from the bus PDU is then handed to SignalDecoder.Decode with
 * these flags, the message type and the frame direction.
 */
using System.Text;

using torneTec.BusCodingLib;
using torneTec.BusCodingLib.FlexRay;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    public struct FLX_PDUSignalDecoder
    {
        private readonly FLXDatagramInternalDecoder internalDecoder;
        private readonly torneTec.BusCodingLib.FlexRay.IFlxDecoding externalDecoding;

        public FLX_PDUSignalDecoder(ref FLXDatagramInternalDecoder internalDecoder, 
            IFlxDecoding externalDecoding)
        {
            this.internalDecoder = internalDecoder;
            this.externalDecoding = externalDecoding;
        }

        public Signal[] GetSignals(ref FLX_PDU_InternalIdentifier idtf,
            ref FLXDatagram frameDatagram,
            byte[] pduRawBytes, IBusLPDU pdu, DisplayColor color)
        {
            var key = internalDecoder.GetKey(ref idtf.frameIdentifier);
            // The raw bytes are handed to the external decoding under this key before any signal
            // is decoded.
            externalDecoding.ReadPDUSignals(key, pduRawBytes, idtf.pduType, idtf.pduIndex,
                idtf.subPDUIndex);

            // Example: a frame with startup and sync bits set carrying a Dynamic PDU gives
            // StartupFrame | SyncFrame | DynamicSignal, plus Stimulation if the frame is
            // monitored.
            SignalIconFlags flags = 0;

            flags |= internalDecoder.IsMonitored(ref idtf.frameIdentifier) ? SignalIconFlags.Stimulation : 0; 
            flags |= frameDatagram.startUpBit ? SignalIconFlags.StartupFrame : 0;
            flags |= frameDatagram.syncBit ? SignalIconFlags.SyncFrame : 0;
            flags |= idtf.pduType == PDUType.Dynamic
                     || idtf.pduType == PDUType.MuxStatic ? SignalIconFlags.DynamicSignal : 0;

            // The array is sized by the external count but filled from pdu.GetAllSignals(); more
            // signals than the count throws IndexOutOfRangeException, fewer leaves trailing
            // entries at their default.
            var signalCount = GetSignalCount(ref idtf);
            Signal[] array = new Signal[signalCount];
            var i = 0;

            foreach (var signal in pdu.GetAllSignals())
            {
                MessageType msgDynFlag =  internalDecoder.IsDynamic(ref idtf.frameIdentifier) 
                    ?  MessageType.DynamicFlexRay : MessageType.StaticFlexRay;
                array[i++] = SignalDecoder.Decode(signal, BusType.FlexRay, msgDynFlag, frameDatagram.direction, flags, color);
            }

            return array;
        }

        /// <summary>
        /// Uses the same key and PDU type, index and sub-index as GetSignals, so both read the same
        /// PDU.
        /// </summary>
        public int GetSignalCount(ref FLX_PDU_InternalIdentifier idtf)
        {
            var key = internalDecoder.GetKey(ref idtf.frameIdentifier);
            return externalDecoding.GetPDUSignalCount(key, idtf.pduType, idtf.pduIndex, idtf.subPDUIndex);
        }
    }
}
