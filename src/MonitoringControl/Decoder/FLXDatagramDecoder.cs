/*
 * Decodes display information for FlexRay frame datagrams: name, identifier, static or dynamic
 * type, cluster, icon, color and times. Each lookup keys on slot id, cycle count and channel.
 * Name, type, cluster and identifier results are cached in per-decoder maps, and only cache misses
 * reach FLXDatagramInternalDecoder. That internal decoder in turn caches the schedule-timing key
 * it gets from IFlxDecoding and reads frame properties through that key. Clear empties the caches
 * of both layers and of the PDU decoder.
 */
using System;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Automation;
using torneTec.BusNavigator.DataStructures.HashTable;
using torneTec.BusCodingLib.FlexRay;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using ResourceService = torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    public struct FLXDatagramDecoder : IFLXDatagramDecoder
    {
        private ConcurrentHashMap<FLX_InternalIdentifier, string> messageNames;
        private ConcurrentHashMap<FLX_InternalIdentifier, string> messageTypes;
        private ConcurrentHashMap<FLX_InternalIdentifier, string> clusterNames;
        private ConcurrentHashMap<FLX_InternalIdentifier, FLX_Identifier> identifiers ;
        
        private FLXDatagramInternalDecoder internalDecoder;
        private FLX_PDUDatagramInternalDecoder internalPDUDecoder;
        private ITimeInfo timeInfo;


        /// <summary>
        /// Empties every cached lookup, including those of the two internal decoders, so the next
        /// queries are answered again from the decoding source.
        /// </summary>
        public void Clear()
        {
            messageNames.Clear();
            messageTypes.Clear();
            clusterNames.Clear();
            identifiers.Clear();
            internalPDUDecoder.Clear();
            internalDecoder.Clear();
        }
        public FLXDatagramDecoder(
            ref FLXDatagramInternalDecoder internalDecoder, 
            ref FLX_PDUDatagramInternalDecoder internalPduDecoder, 
            ITimeInfo timeInfo)
        {
            this.messageNames = new ConcurrentHashMap<FLX_InternalIdentifier, string>();
            this.messageTypes = new ConcurrentHashMap<FLX_InternalIdentifier, string>();
            this.clusterNames = new ConcurrentHashMap<FLX_InternalIdentifier, string>();
            this.identifiers = new ConcurrentHashMap<FLX_InternalIdentifier, FLX_Identifier>();
            this.internalDecoder = internalDecoder;
            this.internalPDUDecoder = internalPduDecoder;
            this.timeInfo = timeInfo;
        }
        /// <summary>
        /// A failed lookup stores UNKNOWN in the cache, so later calls for the same identifier
        /// return UNKNOWN without asking the internal decoder again.
        /// </summary>
        public string GetName(ref FLXDatagram datagram)
        {
            FLX_InternalIdentifier id = new FLX_InternalIdentifier(datagram.id, datagram.cycleCount, datagram.channel);
            string messageName ;
            if (!messageNames.TryGet(id, out messageName))
            {
                if (!internalDecoder.GetMessageName(ref id, out messageName))
                    messageName = MonitoringConstants.UNKNOWN;
                messageNames[id] = messageName;
            }
            return messageName;
        }
        /// <summary>
        /// For a cycle-repetition schedule entry, the identifier is built from the entry's
        /// repetition and base cycle instead of the received cycle count. Otherwise it carries the
        /// received cycle count. The result is cached per slot, cycle and channel.
        /// </summary>
        public FLX_Identifier GetIdentifier(ref FLXDatagram datagram)
        {
            FLX_InternalIdentifier id = new FLX_InternalIdentifier(datagram.id, datagram.cycleCount, datagram.channel);
            FLX_Identifier key;
            if (!identifiers.TryGet(id, out key))
            {
                if (internalDecoder.IsCycleRepetitionIdentifier(ref id))
                    key = new FLX_Identifier(datagram.id, internalDecoder.GetCycleRepetition(ref id), internalDecoder.GetBaseCycle(ref id), datagram.channel);
                else
                    key = new FLX_Identifier(datagram.id, datagram.cycleCount, datagram.channel);
                identifiers[id] = key;
            }
            return key;
        }
        public string GetType(ref FLXDatagram datagram)
        {
            FLX_InternalIdentifier id = new FLX_InternalIdentifier(datagram.id, datagram.cycleCount, datagram.channel);
            string messType;
            if (!messageTypes.TryGet(id, out messType))
            {
                messType = internalDecoder.IsDynamic(ref id) ? "Dynamic" : "Static";
                messageTypes[id] = messType;
            }
            return messType;
        }
        /// <summary>
        /// Not cached. The icon depends on static or dynamic slot, direction and flags:
        /// event-triggered when monitored, plus the startup and sync bits of this datagram. The
        /// resource service resolves these to an icon name.
        /// </summary>
        public string GetIconName(ref FLXDatagram datagram)
        {
            FLX_InternalIdentifier id = new FLX_InternalIdentifier(datagram.id, datagram.cycleCount, datagram.channel);
            ResourceService.MessageType messageType = internalDecoder.IsDynamic(ref id) ? ResourceService.MessageType.flxmtDynamic : ResourceService.MessageType.flxmtStatic;
            ResourceService.FLXMessageIconFlags iconFlags = 0;
            iconFlags |= (internalDecoder.IsMonitored(ref id) ? ResourceService.FLXMessageIconFlags.flxEventTriggered : 0);
            iconFlags |= (datagram.startUpBit ? ResourceService.FLXMessageIconFlags.flxStartupFrame : 0);
            iconFlags |= (datagram.syncBit ? ResourceService.FLXMessageIconFlags.flxSyncFrame : 0);
            ResourceService.MessageIconParams iconParams = new ResourceService.MessageIconParams(new ResourceService.FLXMessageIconParams(messageType, datagram.direction, iconFlags));
            return BusNavigatorServiceProvider.GetService<ResourceService.IResourceService>().GetMessageIconName(iconParams);
        }
        /// <summary>
        /// Monitor and measurement timestamps are both the raw online timestamp, in seconds
        /// relative to the online start that GetDate adds it to.
        /// </summary>
        public double GetMonitorTimestamp(ref FLXDatagram datagram)
        {
            return datagram.onlineTimestamp;
        }

        public double GetMeasurementTimestamp(ref FLXDatagram datagram)
        {
            return datagram.onlineTimestamp;
        }
        public string GetClusterName(ref FLXDatagram datagram)
        {
            FLX_InternalIdentifier id = new FLX_InternalIdentifier(datagram.id, datagram.cycleCount, datagram.channel);
            string clusterName;
            if (!clusterNames.TryGet(id, out clusterName))
            {
                clusterName = internalDecoder.GetClusterName(ref id);
                clusterNames[id] = clusterName;
            }
            return clusterName;
        }
        public FLX_InternalIdentifier GetInternalIdentifier(ref FLXDatagram datagram)
        {
            return new FLX_InternalIdentifier(datagram.id, datagram.cycleCount, datagram.channel);
        }

        public Signal[] GetSignals(ref FLXDatagram datagram)
        {
            throw new NotSupportedException();
        }

        public byte GetCycleRepetition(ref FLXDatagram datagram)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(datagram.id, datagram.cycleCount, datagram.channel);
            return internalDecoder.GetCycleRepetition(ref idtf);
        }

        public int GetSignalCount(ref FLXDatagram datagram)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the invalid message status gets the error color; every other status is shown in the
        /// default color.
        /// </summary>
        public DisplayColor GetColor(ref FLXDatagram datagram)
        {
            if (datagram.messageStatus != FLXMessageStatus.invalid)
                return DisplayColor.Default;
            return DisplayColor.Error;
        }

        /// <summary>
        /// A NaN timestamp yields DateTime.MinValue. Otherwise the seconds are added to the online
        /// start: for an online start of 10:00:00 and a timestamp of 2.5, the result is 10:00:02.5.
        /// </summary>
        public DateTime GetDate(ref FLXDatagram datagram)
        {
            DateTime sOnlineStart = timeInfo.OnlineStart;
            if (double.IsNaN(datagram.onlineTimestamp))
                return DateTime.MinValue;
            return sOnlineStart.AddSeconds(datagram.onlineTimestamp);
        }

        public DateTime GetTime(ref FLXDatagram datagram)
        {
            DateTime sOnlineStart = timeInfo.OnlineStart;
            if (double.IsNaN(datagram.onlineTimestamp))
                return DateTime.MinValue;
            return sOnlineStart.AddSeconds(datagram.onlineTimestamp);
        }
    }
    /// <summary>
    /// Maps slot id, cycle count and channel to a schedule-timing key of the decoding source, then
    /// reads frame properties by that key. With no decoding source, keys are null, so names,
    /// dynamic flags and cycle-repetition checks fall back to unknown or false.
    /// </summary>
    public struct FLXDatagramInternalDecoder
    {
        const Automation.BusType MyBusType = Automation.BusType.FLEXRAY;
        private IFlxDecoding decoder;

        private ConcurrentHashMap<FLX_InternalIdentifier, string> keys;

        public void Clear()
        {
            keys.Clear();
        }
        public FLXDatagramInternalDecoder(IFlxDecoding decoder)
        {
            this.keys = new ConcurrentHashMap<FLX_InternalIdentifier, string>();
            this.decoder = decoder;
        }

        /// <summary>
        /// The key is cached even when it is null, so a missing schedule entry is looked up only
        /// once until Clear. Only channel A is passed as true; every other channel value is passed
        /// as false.
        /// </summary>
        internal string GetKey(ref FLX_InternalIdentifier idtf)
        {
            string key;
            if (!keys.TryGet(idtf, out key))
            {
                key = decoder != null ? decoder.GetUniqueAbsSchedTimingID(idtf.slotID, idtf.cycleCount, idtf.channel == FLXChannel.flxChannelA) : null;
                keys[idtf] = key;
            }
            return key;
        }
        internal string GetKey(ref FLXDatagram d)
        {
            FLX_InternalIdentifier idtf = new FLX_InternalIdentifier(ref d);
            return GetKey(ref idtf);
        }

        /// <summary>
        /// Returns false with UNKNOWN when no key exists; otherwise returns true with the frame
        /// short name from the decoding source.
        /// </summary>
        public bool GetMessageName(ref FLX_InternalIdentifier idtf, out string name)
        {
            var key = GetKey(ref idtf);
            if (String.IsNullOrEmpty(key))
            {
                name = MonitoringConstants.UNKNOWN;
                return false;
            }
            name = decoder.GetFrameShortName(key);
            return true;
        }

        public string GetControllerName(ref FLX_InternalIdentifier idtf)
        {
            return MonitoringConstants.UNKNOWN;
        }
        public string GetClusterName(ref FLX_InternalIdentifier idtf)
        {
            if (decoder != null)
                return decoder.ClusterShortName;
            else
                return MonitoringConstants.UNKNOWN;
        }
        /// <summary>
        /// Frames without a schedule key count as static.
        /// </summary>
        public bool IsDynamic(ref FLX_InternalIdentifier idtf)
        {
            string key = GetKey(ref idtf);
            if (key.IsNotNullOrEmpty())
                return decoder.GetFrameIsInDynamicSlot(key);
            return false;
        }
        /// <summary>
        /// Always false, so GetIconName never sets the event-triggered flag through this decoder.
        /// </summary>
        public bool IsMonitored(ref FLX_InternalIdentifier idtf)
        {
            return false;
        }

        public byte GetCycleRepetition(ref FLX_InternalIdentifier idtf)
        {
            string key = GetKey(ref idtf);
            return (byte) decoder.GetAbsSchedulingTiming(key).CycleRep;
        }

        /// <summary>
        /// True only when a key exists and its scheduling timing is not a cycle-counter choice;
        /// GetIdentifier then uses the repetition and base cycle.
        /// </summary>
        public bool IsCycleRepetitionIdentifier(ref FLX_InternalIdentifier idtf)
        {
            string key = GetKey(ref idtf);
            if (!key.IsNotNullOrEmpty())
                return false;
            return !decoder.GetAbsSchedulingTiming(key).ChoiceCycleCounter;
        }

        public byte GetBaseCycle(ref FLX_InternalIdentifier idtf)
        {
            string key = GetKey(ref idtf);
            return (byte)decoder.GetAbsSchedulingTiming(key).Basecycle;
        }

    }
}
