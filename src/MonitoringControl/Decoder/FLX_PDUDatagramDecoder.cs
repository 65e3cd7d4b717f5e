/*
 * Answers display queries about a single FlexRay PDU cut out of a frame. Most values are read
 * straight from the carrying frame datagram in datagram.source.value. Frame-level questions such
 * as timestamps, cluster name, color and identifiers go to the generic frame decoder. PDU-specific
 * facts come from the configuration through internalPDUDecoder, keyed by the PDU internal
 * identifier. Names and data length codes from that lookup are cached in two concurrent maps, and
 * signal decoding is handed to signalDecoder.
 */
using torneTec.BusCodingLib;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.DataStructures.HashTable;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using System;

namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    /// <summary>
    /// The frame decoder is a type parameter constrained to IFLXDatagramDecoder, so it is held as
    /// its concrete type rather than through the interface.
    /// </summary>
    public struct FLX_PDUDatagramDecoder<FrameDecoder> : IFLX_PDUDatagramDecoder
       where FrameDecoder : IFLXDatagramDecoder
    {
        private readonly FrameDecoder flexrayDecoder;
        private readonly FLXDatagramInternalDecoder internalDecoder;
        private readonly FLX_PDUDatagramInternalDecoder internalPDUDecoder;
        private readonly FLX_PDUSignalDecoder signalDecoder;
        private readonly ITimeInfo timeInfo;

        /// <summary>
        /// Lazy cache of PDU names filled by GetName. A PDU missing from the configuration is
        /// stored as MonitoringConstants.UNKNOWN, so the miss is remembered and not looked up again
        /// until Clear.
        /// </summary>
        private ConcurrentHashMap<FLX_PDU_InternalIdentifier, String> names;
        /// <summary>
        /// Lazy cache of configured byte lengths filled by GetDataLengthCode. An unconfigured PDU
        /// is stored as 0 and likewise stays cached until Clear.
        /// </summary>
        private ConcurrentHashMap<FLX_PDU_InternalIdentifier, byte> dlcs;

        /// <summary>
        /// Empties both caches along with the PDU and frame configuration decoders, so the next
        /// GetName or GetDataLengthCode call reads the configuration afresh.
        /// </summary>
        public void Clear()
        {
            internalPDUDecoder.Clear();
            names.Clear();
            dlcs.Clear();
            internalDecoder.Clear();
        }
        /// <summary>
        /// The two caches start empty here. A struct made with default instead of this constructor
        /// has neither caches nor decoders.
        /// </summary>
        public FLX_PDUDatagramDecoder(ref FrameDecoder flexrayDecoder, ref FLXDatagramInternalDecoder internalDecoder, ref FLX_PDUDatagramInternalDecoder internalPduDecoder, ref FLX_PDUSignalDecoder signalDecoder, ITimeInfo timeInfo)
        {
            this.internalPDUDecoder = internalPduDecoder;
            this.signalDecoder = signalDecoder;
            this.timeInfo = timeInfo;
            this.internalDecoder = internalDecoder;
            this.flexrayDecoder = flexrayDecoder;

            names = new ConcurrentHashMap<FLX_PDU_InternalIdentifier, string>();
            dlcs = new ConcurrentHashMap<FLX_PDU_InternalIdentifier, byte>();
        }

        #region IFLXTable & IFLXTableAddittionalInformations
        /// <summary>
        /// Delta time of the carrying frame; GetDeltatime below returns the same field.
        /// </summary>
        public double GetDeltaTime(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.deltatime;
        }

        /// <summary>
        /// The frame's slot id, shared by every PDU in that frame. PDUs are told apart only by
        /// GetIdentifier and GetInternalIdentifier.
        /// </summary>
        public UInt16 GetId(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.id;
        }

        /// <summary>
        /// Checks the cache first and, on a miss, asks the configuration for the PDU and stores
        /// either its LPDUName or the unknown marker. For example, the first call for a configured
        /// PDU queries internalPDUDecoder, and a second call with the same identifier is served
        /// from names.
        /// </summary>
        public string GetName(ref FLX_PDUDatagram datagram)
        {
            FLX_PDU_InternalIdentifier identifier = GetInternalIdentifier(ref datagram);
            string name;
            if (!names.TryGet(identifier, out name))
            {
                IBusLPDU lpdu = internalPDUDecoder.GetPDU(ref identifier);
                names[identifier] = name = lpdu != null ? lpdu.LPDUName : MonitoringConstants.UNKNOWN;
            }
            return name;
        }

        public Direction GetDirection(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.direction;
        }

        /// <summary>
        /// Same cycle count field that GetCycleCount returns.
        /// </summary>
        public byte GetCycle(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.cycleCount;
        }

        public double GetDeltatime(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.deltatime;
        }

        /// <summary>
        /// Returns the byte length the configuration declares for the PDU (LPDUNumBytes), not the
        /// length of the received rawBytes. It uses the same cache-then-lookup pattern as GetName,
        /// with 0 for an unconfigured PDU.
        /// </summary>
        public byte GetDataLengthCode(ref FLX_PDUDatagram datagram)
        {
            FLX_PDU_InternalIdentifier identifier = GetInternalIdentifier(ref datagram);
            byte bytes;
            if (!dlcs.TryGet(identifier, out bytes))
            {
                IBusLPDU lpdu = internalPDUDecoder.GetPDU(ref identifier);
                dlcs[identifier] = bytes = lpdu != null ? lpdu.LPDUNumBytes : (byte)0;
            }
            return bytes;
        }

        public double GetApplicationTimestamp(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.applicationTimestamp;
        }

        /// <summary>
        /// Builds the icon from frame-level facts, keying the frame configuration by slot id, cycle
        /// count and channel. That is a different identifier from the PDU key used by the caches.
        /// </summary>
        public string GetIconName(ref FLX_PDUDatagram datagram)
        {
            FLXDatagram infos = datagram.source.value;
            FLX_InternalIdentifier identifier = new FLX_InternalIdentifier(infos.id, infos.cycleCount, infos.channel);
            // Frames the configuration reports as dynamic get the dynamic icon; every other frame
            // gets the static one.
            MessageType messageType = (internalDecoder.IsDynamic( ref identifier ) ? MessageType.Dynamic : MessageType.Static);

            // Flags accumulate independently. For example, a monitored frame with the sync bit set
            // that carries an NM PDU gives Monitored | Sync | NM, while StartUp stays clear.
            FLXMessageIconFlags flags = 0;
            flags |= internalDecoder.IsMonitored(ref identifier) ? FLXMessageIconFlags.Monitored : 0;
            flags |= infos.startUpBit ? FLXMessageIconFlags.StartUp : 0;
            flags |= infos.syncBit ? FLXMessageIconFlags.Sync : 0;
            flags |= (datagram.type == PDUType.NM || datagram.type == PDUType.NM_PENDING ? FLXMessageIconFlags.NM : 0);

            MessageIconParams messageIconParams = new MessageIconParams(new FLXMessageIconParams(messageType, infos.direction, flags));
            // The icon name is resolved through the globally registered resource service on every
            // call and is not cached.
            return BusNavigatorServiceProvider.GetService<IResourceService>().GetPDUIconName(messageIconParams);

        }

        public double GetOnlineTimestamp(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.onlineTimestamp;
        }

        /// <summary>
        /// Monitor and measurement timestamps are computed by the frame decoder, whereas online and
        /// application timestamps are read directly from the frame fields.
        /// </summary>
        public double GetMonitorTimestamp(ref FLX_PDUDatagram datagram)
        {
            return flexrayDecoder.GetMonitorTimestamp(ref datagram.source.value);
        }

        public double GetMeasurementTimestamp(ref FLX_PDUDatagram datagram)
        {
            return flexrayDecoder.GetMeasurementTimestamp(ref datagram.source.value);
        }

        public string GetClusterName(ref FLX_PDUDatagram datagram)
        {
            return flexrayDecoder.GetClusterName(ref datagram.source.value);
        }

        public byte GetClusterID(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.clusterID;
        }

        public FLX_PDU_Identifier GetIdentifier(ref FLX_PDUDatagram datagram)
        {
            // The public identifier combines the frame identifier with the PDU index, sub-PDU
            // index and PDU type, so PDUs sharing one frame get distinct identifiers.
            FLX_Identifier frameIdentifier = flexrayDecoder.GetIdentifier(ref datagram.source.value);
            return new FLX_PDU_Identifier(frameIdentifier, datagram.pduIndex, datagram.subPDUIndex, datagram.type);
        }

        public FLX_PDU_InternalIdentifier GetInternalIdentifier(ref FLX_PDUDatagram datagram)
        {
            // Built from the frame's internal identifier and the whole PDU datagram, this is the
            // key used by both caches, the configuration lookup and the signal decoder.
            var frameIdentifier = flexrayDecoder.GetInternalIdentifier(ref datagram.source.value);
            return new FLX_PDU_InternalIdentifier(frameIdentifier, datagram);
        }

        /// <summary>
        /// Decodes the PDU's own bytes against the PDU the configuration describes.
        /// </summary>
        public Signal[] GetSignals(ref FLX_PDUDatagram datagram)
        {
            FLX_PDU_InternalIdentifier identifier = GetInternalIdentifier(ref datagram);
            // Nothing here is cached. Every call looks up the configured PDU again and passes it
            // to signalDecoder together with the frame, the PDU's raw bytes and the frame color;
            // the PDU can be null for an unconfigured PDU, as GetName allows for.
            return signalDecoder.GetSignals(ref identifier, ref datagram.source.value, datagram.rawBytes, internalPDUDecoder.GetPDU(ref identifier), GetColor(ref datagram));
        }

        public int GetSignalCount(ref FLX_PDUDatagram datagram)
        {
            FLX_PDU_InternalIdentifier identifier = GetInternalIdentifier(ref datagram);
            // The count comes from the signal decoder by identifier alone, without the datagram's
            // bytes.
            return signalDecoder.GetSignalCount(ref identifier);
        }

        public FLXChannel GetChannel(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.channel;
        }

        public bool GetPayloadPreambleBit(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.payloadPreambleBit;
        }

        public bool GetNullFrameBit(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.nullFrameBit;
        }

        public bool GetSyncBit(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.syncBit;
        }

        public bool GetStartUpBit(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.startUpBit;
        }

        public ushort GetCrcHeader(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.crcHeader;
        }

        public byte GetCycleCount(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.cycleCount;
        }

        public bool GetMessageStatusSupported(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.messageStatusSupported;
        }

        public FLXMessageStatus GetMessageStatus(ref FLX_PDUDatagram datagram)
        {
            return datagram.source.value.messageStatus;
        }

        public byte GetCycleRepetition(ref FLX_PDUDatagram datagram)
        {
            // Cycle repetition, color, date and time are all derived by the frame decoder from the
            // carrying frame.
            return flexrayDecoder.GetCycleRepetition(ref datagram.source.value);
        }
        public DisplayColor GetColor(ref FLX_PDUDatagram datagram)
        {
            return flexrayDecoder.GetColor(ref datagram.source.value);
        }

        public DateTime GetDate(ref FLX_PDUDatagram datagram)
        {
            return flexrayDecoder.GetDate(ref datagram.source.value);
        }

        public DateTime GetTime(ref FLX_PDUDatagram datagram)
        {
            return flexrayDecoder.GetTime(ref datagram.source.value);
        }
        #endregion
    }
}
