/*
 * Turns LIN datagrams into names, cluster data, types, icons, colours, timestamps and decoded
 * signals for the monitor. Most lookups build a LIN_Identifier from the datagram's direction, id
 * and controller ID and first check a ConcurrentHashMap kept for that lookup. On a miss they ask
 * the internal decoder, which works from the parent cluster configuration, and store its answer,
 * so results stay fixed until Clear empties every map. Signal decoding builds a BusLPDU from the
 * configured physical signals once per identifier, caches it, and refills it from each datagram's
 * raw bytes.
 */
using System;
using System.Text;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using ResourceService = torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Automation;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.DataStructures.HashTable;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Automation.Internal;

namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    /// <summary>
    /// A LIN datagram use this class to get its interpreted data
    /// </summary>
    public struct LINDatagramDecoder : ILINDatagramDecoder
    {
        /// <summary>
        /// Resolves identifiers against the configuration given as parent; the caches below are
        /// filled from its answers.
        /// </summary>
        private readonly LINDatagramInternalDecoder internalDecoder;

        private readonly ITimeInfo timeInfo;

        /// <summary>
        /// One cache per lookup, all keyed by LIN_Identifier. As reference-type fields of a struct
        /// they are shared by every copy of this decoder, so Clear on one copy empties them for all
        /// copies.
        /// </summary>
        private readonly ConcurrentHashMap<LIN_Identifier, string> messageNames;
        private readonly ConcurrentHashMap<LIN_Identifier, string> controllerNames;
        private readonly ConcurrentHashMap<LIN_Identifier, int> clusterIDs;
        private readonly ConcurrentHashMap<LIN_Identifier, string> clusterNames;
        private readonly ConcurrentHashMap<LIN_Identifier, string> messageTypes;
        private readonly ConcurrentHashMap<LIN_Identifier, torneTec.BusNavigator.Monitoring.DataService.Data.LINType> linTypes;
        /// <summary>
        /// Holds the built LPDU per identifier; the same instance is refilled by every decoded
        /// datagram with that identifier.
        /// </summary>
        private readonly ConcurrentHashMap<LIN_Identifier, torneTec.BusCodingLib.IBusLPDU> cacheIBusLPDU;

        /// <summary>
        /// Create a LIN signal decoder, the parent MUST refer
        /// to a existing LIN cluster object
        /// </summary>
        public LINDatagramDecoder (object parent, ITimeInfo timeInfo)
        {
            this.timeInfo = timeInfo;

            cacheIBusLPDU = new ConcurrentHashMap<LIN_Identifier, torneTec.BusCodingLib.IBusLPDU>();

            messageTypes = new ConcurrentHashMap<LIN_Identifier, string>();

            clusterNames = new ConcurrentHashMap<LIN_Identifier, string>();

            clusterIDs = new ConcurrentHashMap<LIN_Identifier, int>();

            controllerNames = new ConcurrentHashMap<LIN_Identifier, string>();

            messageNames = new ConcurrentHashMap<LIN_Identifier, string>();

            linTypes = new ConcurrentHashMap<LIN_Identifier, torneTec.BusNavigator.Monitoring.DataService.Data.LINType>();

            internalDecoder = new LINDatagramInternalDecoder (parent);
        }

        #region BusDatagramDecoder Member

        /// <summary>
        /// Cache-through lookup: the first call per identifier asks the internal decoder and stores
        /// whatever name it returns. Later calls return the stored value until Clear.
        /// </summary>
        public string GetName (ref LINDatagram datagram)
        {
            LIN_Identifier lid = new LIN_Identifier(datagram.direction, datagram.id, datagram.controllerID);

            string name;

            if (!messageNames.TryGet(lid, out name))
            {
                name = internalDecoder.GetMessageName (ref lid);
                messageNames[lid] = name;
            }

            return name;
        }

        /// <summary>
        /// Empties every cache, the built LPDUs included, and then the internal decoder, so the
        /// next lookups are resolved afresh.
        /// </summary>
        public void Clear()
        {
            messageNames.Clear();
            controllerNames.Clear();
            clusterIDs.Clear();
            clusterNames.Clear();
            messageTypes.Clear();
            linTypes.Clear();
            cacheIBusLPDU.Clear();

            internalDecoder.Clear();
        }

        public string GetControllerName (ref LINDatagram datagram)
        {
            LIN_Identifier lid = new LIN_Identifier(datagram.direction, datagram.id, datagram.controllerID);

            string name;

            if (!controllerNames.TryGet(lid, out name))
            {
                name = internalDecoder.GetControllerName(ref lid);
                controllerNames[lid] = name;
            }

            return name;
        }

        /// <summary>
        /// Returns an empty array when the identifier has no configured message. Otherwise the
        /// cached LPDU is refilled from this datagram's bytes, and each of its signals becomes a
        /// display Signal with the message's type, the datagram's direction and the colour from
        /// GetColor.
        /// </summary>
        public Monitoring.DataService.Data.Signal[] GetSignals (ref LINDatagram datagram)
        {
            var lid = new LIN_Identifier (datagram.direction, datagram.id, datagram.controllerID);
            var msg = this.internalDecoder.GetMessage (ref lid);

            if (msg != null)
            {
                var name = this.GetName (ref datagram);

                torneTec.BusCodingLib.IBusLPDU lpdu;
                // handleBusCoding always leaves lpdu set, falling back to a placeholder LPDU when
                // the configuration is missing or cannot be converted.
                this.handleBusCoding (ref datagram, name, msg.PhysicalSignals, out lpdu);

                // The array length follows the LPDU's signals, which can differ from
                // GetSignalCount because that method counts the configured physical signals
                // instead.
                var sigs = lpdu.GetAllSignals();
                var v = new Monitoring.DataService.Data.Signal[sigs.Count];

                for (int i=0; i<v.Length; ++i)
                {
                    var s = sigs[i];
					var sigMessageType
						= AlienHelper.Convert<MessageType, ResourceService.MessageType> (msg.MessageType);

                    v[i] = SignalDecoder.Decode (s, Monitoring.DataService.BusType.D2XX, sigMessageType,
                        datagram.direction, ResourceService.SignalIconFlags.None, this.GetColor (ref datagram));
                }

                return v;
            }

            return new Monitoring.DataService.Data.Signal[0];
        }

        /// <summary>
        /// Gets the LPDU for the datagram's identifier, building and caching it on the first call,
        /// then loads the datagram's raw bytes into it. The cached LPDU depends only on the
        /// identifier, so the messageName and sigs passed on later calls are not used again until
        /// Clear.
        /// </summary>
        private void handleBusCoding (ref LINDatagram datagram,
            string messageName, IBnPhysicalSignals sigs, out torneTec.BusCodingLib.IBusLPDU lpdu)
        {
            var lid = new LIN_Identifier (datagram.direction, datagram.id, datagram.controllerID);

            if (!cacheIBusLPDU.TryGet (lid, out lpdu))
            {
                // The loop body runs a single pass; its break leaves early with the placeholder,
                // which is still cached below.
                bool repeat = true;

                while (repeat)
                {
                    repeat = false;

                    // Without configured signals or a message name there is nothing to describe,
                    // so a placeholder LPDU stands in.
                    if (sigs == null || string.IsNullOrEmpty (messageName))
                    {
                        lpdu
                            = new torneTec.BusCodingLib.BusLPDU ("unknown message");

                        break;
                    }

                    try
                    {
                        lpdu
                            = new torneTec.BusCodingLib.BusLPDU (messageName);

                        // Each configured signal becomes an LPDU signal at its start bit and
                        // length, with bits counted in Intel order.
                        for (int i=0; i<sigs.Count; ++i)
                        {
                            var item = sigs.Item (i);
                            var sigBase = (IBnPhysicalSignal) item;

                            var sigDer = (IBnLINPhysicalSignal) item;

                            var sig = lpdu.NewSignal (sigBase.Name,
                                sigBase.Unit, (uint) sigBase.SignalStartBit,
                                (byte) sigBase.Length, false, true,
                                torneTec.BusCodingLib.BitCountingType.Intel);

                            var c = sig.AddCoding ("LIN linear coding", torneTec.BusCodingLib.BusCoding.BusCodingDataType.NONE,
                                (uint) sigBase.Length, "");

                            // Compu scales take precedence when present: each one becomes a linear
                            // interval, closed at both ends, with its own scale, offset and unit.
                            if (sigDer.CompuScales != null
                                && sigDer.CompuScales.Count > 0)
                            {
                                foreach (
                                    var scale 
                                    in sigDer.CompuScales)
                                {
                                    c.AddLinearCompuInterval (
                                        scale.LowerLimit,
                                        torneTec.BusCodingLib.BusCodingInterval.BusCodingIntervalType.Closed,
                                        scale.UpperLimit,
                                        torneTec.BusCodingLib.BusCodingInterval.BusCodingIntervalType.Closed,
                                        scale.Scale, scale.Offset,
                                        torneTec.BusCodingLib.BusCoding.BusCodingDataType.Physical,
                                        scale.Unit);
                                }
                            }
							// Belongs to deprecated features
							else
							{						
								// A single factor and offset for the whole range, used only when
								// the signal has no compu scales.
								c.AddFactorOffset (sigDer.Factor,
									sigBase.Offset, sigBase.Unit);
							}

                            lpdu.AddSignal (sig);

                            // A second, text coding is added only when value-name pairs exist;
                            // each pair maps its LowerLimit value to its name.
                            if (sigDer.ValueNamePairs != null
                                && sigDer.ValueNamePairs.Count > 0)
                            {
                                torneTec.BusCodingLib.IBusCoding tc
                                    = sig.AddCoding ("LIN text coding", torneTec.BusCodingLib.BusCoding.BusCodingDataType.NONE,
                                        (uint) sigBase.Length, "");

                                foreach (var pair in sigDer.ValueNamePairs)
                                {
                                    tc.AddText (pair.LowerLimit, pair.Name);
                                }
                            }
                        }
                    }
                    catch (torneTec.BusCodingLib.BusLPDUException)
                    {
                        // Any BusLPDUException while building discards the partly built LPDU, and
                        // this placeholder replaces it.
                        lpdu
                            = new torneTec.BusCodingLib.BusLPDU ("unconvertible message");
                    }
                }

                // Cached even when it is a placeholder, so a configuration that fails to convert
                // is not rebuilt for each datagram.
                cacheIBusLPDU[lid] = lpdu;
            }

            try
            {
                lpdu.ReadFromPayload (datagram.rawBytes);
            }
            catch (torneTec.BusCodingLib.BusLPDUException)
            {
                // No signal of this datagram is valid, rather than the values the LPDU held before.
                lpdu.ReadFromPayload (new byte[0]);
            }
        }

        /// <summary>
        /// Cluster ID lookup, cached per identifier in the same way as GetName.
        /// </summary>
        public int GetDatabaseID (ref LINDatagram datagram)
        {
            LIN_Identifier lid = new LIN_Identifier(datagram.direction, datagram.id, datagram.controllerID);

            int db_id;

            if (!clusterIDs.TryGet (lid, out db_id))
            {
                db_id = internalDecoder.GetClusterID (ref lid);
                clusterIDs[lid] = db_id;
            }

            return db_id;
        }

        public string GetDatabaseName (ref LINDatagram datagram)
        {
            LIN_Identifier lid = new LIN_Identifier(datagram.direction, datagram.id, datagram.controllerID);

            string name;

            if (!clusterNames.TryGet (lid, out name))
            {
                name = internalDecoder.GetClusterName (ref lid);
                clusterNames[lid] = name;
            }

            return name;
        }

        /// <summary>
        /// The configured message is read as IBnLINMessage to get its frame type. A missing message
        /// yields LINType.NONE, and that result is cached until Clear as well.
        /// </summary>
        public torneTec.BusNavigator.Monitoring.DataService.Data.LINType GetType (ref LINDatagram datagram)
        {
            LIN_Identifier lid = new LIN_Identifier(datagram.direction, datagram.id, datagram.controllerID);

            torneTec.BusNavigator.Monitoring.DataService.Data.LINType type;

            if (!linTypes.TryGet (lid, out type))
            {
                var message
                    = (IBnLINMessage) this.internalDecoder.GetMessage (ref lid);

                type
                    = message == null 
                        ? torneTec.BusNavigator.Monitoring.DataService.Data.LINType.NONE
                        : AlienHelper.Convert<torneTec.BusNavigator.Automation.LINFrameType, torneTec.BusNavigator.Monitoring.DataService.Data.LINType> (message.FrameType);
                
                linTypes[lid] = type;
            }

            return type;
        }

        /// <summary>
        /// Builds the same key that the cached lookups here use.
        /// </summary>
        public LIN_Identifier GetIdentifier (ref LINDatagram datagram)
        {
            return new LIN_Identifier (datagram.direction, datagram.id, datagram.controllerID);
        }

        /// <summary>
        /// Message type string, cached per identifier like GetName.
        /// </summary>
        public string GetBlocksetType (ref LINDatagram datagram)
        {
            LIN_Identifier lid = new LIN_Identifier(datagram.direction, datagram.id, datagram.controllerID);

            string t;

            if (!messageTypes.TryGet (lid, out t))
            {
                t = internalDecoder.GetMessageType (ref lid);
                messageTypes[lid] = t;
            }

            return t;
        }

        /// <summary>
        /// Not cached: the message is looked up on every call. An unknown identifier gives NONE for
        /// both the message type and the LIN type. Frame type, status, event IDs and direction
        /// always come from the datagram itself, and the resource service chooses the icon name
        /// from these.
        /// </summary>
        public string GetIconName (ref LINDatagram datagram)
        {
            LIN_Identifier lid = new LIN_Identifier(datagram.direction, datagram.id, datagram.controllerID);

            var message = (IBnLINMessage) this.internalDecoder.GetMessage (ref lid);
            var msgType
                = message != null
                    ? AlienHelper.Convert<MessageType, ResourceService.MessageType>
                        (this.internalDecoder.GetEnumMessageType (ref lid))
                    : ResourceService.MessageType.NONE;
            var lt
                = message != null
                    ? AlienHelper.Convert<torneTec.BusNavigator.Automation.LINFrameType, torneTec.BusNavigator.Monitoring.DataService.Data.LINType>
                        (message.FrameType)
                    : torneTec.BusNavigator.Monitoring.DataService.Data.LINType.NONE;

            var p = new ResourceService.MessageIconParams (
                new ResourceService.LINMessageIconParams (
                    datagram.frameType, msgType, lt,
                    datagram.frameStatus, datagram.eventID, datagram.eventSubID, datagram.direction));

            return BusNavigatorServiceProvider.GetService<ResourceService.IResourceService>()
                .GetMessageIconName (p);
        }

        /// <summary>
        /// Both the monitor timestamp and the measurement timestamp return the online timestamp.
        /// </summary>
        public double GetMonitorTimestamp (ref LINDatagram datagram)
        {
            return datagram.onlineTimestamp;
        }

        public double GetMeasurementTimestamp (ref LINDatagram datagram)
        {
            return datagram.onlineTimestamp;
        }

        /// <summary>
        /// Counts the configured physical signals of the message, or returns 0 when the identifier
        /// has no message; no payload is read.
        /// </summary>
        public int GetSignalCount (ref LINDatagram datagram)
        {
            var lid = new LIN_Identifier (datagram.direction, datagram.id, datagram.controllerID);
            var msg = this.internalDecoder.GetMessage (ref lid);

            if (msg != null)
            {
                return msg.PhysicalSignals.Count;
            }

            return 0;
        }

        /// <summary>
        /// Event frames are coloured by event: Go2Sleep and SleepMode red, GoToSleepTimeout,
        /// SlaveNotPresent and NullLength blue, and any other event none. Other frames are blue
        /// when their status is one of the four listed below, and uncoloured otherwise.
        /// </summary>
        public DisplayColor GetColor (ref LINDatagram datagram)
        {
            if (datagram.frameType == Monitoring.DataService.Data.LINFrameType.Event)
            {
                switch (datagram.eventID)
                {
                    case Monitoring.DataService.Data.EventID.Go2Sleep:
                    case Monitoring.DataService.Data.EventID.SleepMode:
                        return DisplayColor.Red;

                    case Monitoring.DataService.Data.EventID.GoToSleepTimeout:
                    case Monitoring.DataService.Data.EventID.SlaveNotPresent:
                    case Monitoring.DataService.Data.EventID.NullLength:
                        return DisplayColor.Blue;

                    default:
                        return DisplayColor.None;
                }
            }
            else if (datagram.frameStatus == Monitoring.DataService.Data.FrameStatus.ValidChecksum
                || datagram.frameStatus == Monitoring.DataService.Data.FrameStatus.NoResponse
                || datagram.frameStatus == Monitoring.DataService.Data.FrameStatus.ChecksumError
                || datagram.frameStatus == Monitoring.DataService.Data.FrameStatus.ByteFrameError)
            {
                return DisplayColor.Blue;
            }

            return DisplayColor.None;
        }

        /// <summary>
        /// Adds the online timestamp in seconds to the online start time, so a start of 10:00:00
        /// and a timestamp of 2.5 give 10:00:02.5. A NaN timestamp is checked before the addition
        /// and returns DateTime.MinValue.
        /// </summary>
        public DateTime GetDate (ref LINDatagram datagram)
        {
            DateTime baseT = this.timeInfo.OnlineStart;

            if (double.IsNaN (datagram.onlineTimestamp))
                return DateTime.MinValue;

            return baseT.AddSeconds (datagram.onlineTimestamp);
        }

        /// <summary>
        /// Computes the same value as GetDate: the start time plus the timestamp, or
        /// DateTime.MinValue for NaN.
        /// </summary>
        public DateTime GetTime (ref LINDatagram datagram)
        {
            DateTime baseT = this.timeInfo.OnlineStart;

            if (double.IsNaN (datagram.onlineTimestamp))
                return DateTime.MinValue;

            return baseT.AddSeconds (datagram.onlineTimestamp);
        }
       
        #endregion
    }
}
