/*
 * Looks up display data for raw CAN datagrams (message and controller names, database, blockset
 * type, icon, colour, timestamps and decoded signal rows). Most lookups build a CAN_Identifier
 * from the datagram and check a concurrent map keyed by it. Only on a miss do they ask the
 * internal decoder, then store the answer so later datagrams with the same identifier skip the
 * database. Signals are decoded through a bus-coding layout built once per identifier from the
 * database's physical signals and refilled from each new payload. Clear empties every map and the
 * internal decoder, so values are looked up afresh afterwards.
 */
namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    using System;
    using torneTec.BusCodingLib;
    using torneTec.BusNavigator.Automation.Internal;
    using torneTec.BusNavigator.BusNavigatorCommonTypes;
    using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
    using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
    using torneTec.BusNavigator.DataStructures.HashTable;
    using torneTec.BusNavigator.Monitoring.DataService;
    using torneTec.BusNavigator.Monitoring.DataService.Common;
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using torneTec.BusNavigator.Monitoring.DataService.Generated;

    /// <summary>
    /// As a struct, its default value has null maps and no internal decoder; only the
    /// three-argument constructor sets them up.
    /// </summary>
    public struct CANDatagramDecoder : ICANDatagramDecoder
    {
        private readonly CANDatagramInternalDecoder internalDecoder;

        private readonly ITimeInfo timeInfo;

        /// <summary>
        /// Each cache below gains an entry on the first lookup of an identifier and loses it only
        /// through Clear.
        /// </summary>
        private readonly ConcurrentHashMap<CAN_Identifier, string> messageNames;

        private readonly ConcurrentHashMap<CAN_Identifier, string> controllerNames;

        private readonly ConcurrentHashMap<CAN_Identifier, int> clusterIDs;

        private readonly ConcurrentHashMap<CAN_Identifier, string> clusterNames;

        private readonly ConcurrentHashMap<CAN_Identifier, string> messageTypes;

        /// <summary>
        /// One layout instance per identifier is refilled by every datagram with that identifier,
        /// so signals read from it reflect the most recent payload.
        /// </summary>
        private readonly ConcurrentHashMap<CAN_Identifier, IBusLPDU> cacheIBusLPDU;

        public CANDatagramDecoder(object parent, bool j1939Decoding, ITimeInfo timeInfo)
        {
            this.timeInfo = timeInfo;
            // The j1939Decoding flag is only handed on to the internal decoder.
            this.internalDecoder = new CANDatagramInternalDecoder(parent, j1939Decoding);
            this.messageNames = new ConcurrentHashMap<CAN_Identifier, string>();
            this.controllerNames = new ConcurrentHashMap<CAN_Identifier, string>();
            this.clusterIDs = new ConcurrentHashMap<CAN_Identifier, int>();
            this.clusterNames = new ConcurrentHashMap<CAN_Identifier, string>();
            this.messageTypes = new ConcurrentHashMap<CAN_Identifier, string>();
            this.cacheIBusLPDU = new ConcurrentHashMap<CAN_Identifier, IBusLPDU>();
        }

        public void Clear()
        {
            this.messageNames.Clear();
            this.controllerNames.Clear();
            this.clusterIDs.Clear();
            this.clusterNames.Clear();
            this.messageTypes.Clear();
            this.cacheIBusLPDU.Clear();
            this.internalDecoder.Clear();
        }

        public string GetName(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);

            string name;
            if (!this.messageNames.TryGet(identifier, out name))
            {
                // On a database miss, data frames are named unknown and error and status frames
                // get fixed names; any other frame type keeps whatever GetMessageName put out.
                if (!this.internalDecoder.GetMessageName(ref identifier, out name))
                {
                    if (datagram.frameType == CANFrameType.CAN_DATA)
                    {
                        name = MonitoringConstants.UNKNOWN;
                    }
                    else if (datagram.frameType == CANFrameType.CAN_ERROR)
                    {
                        name = MonitoringConstants.ERROR_FRAME_NAME;
                    }
                    else if (datagram.frameType == CANFrameType.CAN_STATUS)
                    {
                        name = MonitoringConstants.BUS_STATUS_NAME;
                    }
                }

                // Fallback names are cached too, so an identifier first seen as unknown stays
                // unknown until Clear runs.
                this.messageNames[identifier] = name;
            }

            return name;
        }

        public string GetControllerName(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);

            string name;
            if (!this.controllerNames.TryGet(identifier, out name))
            {
                name = this.internalDecoder.GetControllerName(ref identifier);

                this.controllerNames[identifier] = name;
            }

            return name;
        }

        public Signal[] GetSignals(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);
            // Only messages the database knows get signals; any other datagram yields an empty
            // array.
            var message = internalDecoder.GetMessage(ref identifier);

            if (message != null)
            {
                var name = this.GetName(ref datagram);

                IBusLPDU lpdu;
                // Fills lpdu from this datagram's payload, building and caching the layout first
                // if this identifier has none yet.
                this.handleBusCoding(ref datagram, name, message.PhysicalSignals, out lpdu);

                var signals = lpdu.GetAllSignals();
                var result = new Signal[signals.Count];

                for (var i = 0; i < result.Length; i++)
                {
                    var signal = signals[i];

                    // The message type and colour depend only on the identifier and frame type, so
                    // every row of one datagram carries the same values.
                    var type = AlienHelper.Convert<torneTec.BusNavigator.Automation.MessageType, MessageType>(this.internalDecoder.GetEnumMessageType(ref identifier));
                    result[i] = SignalDecoder.Decode(
                        signal,
                        BusType.CAN,
                        type,
                        datagram.direction,
                        SignalIconFlags.None,
                        this.GetColor(ref datagram));
                }

                return result;
            }

            return new Signal[0];
        }

        /// <summary>
        /// Maps the database's byte layout onto the coding library's; any value not listed decodes
        /// as Intel_Standard.
        /// </summary>
        private static CANSignalType convertSignalType(CANMMConstants.CANMMMessageType st)
        {
            switch (st)
            {
                case CANMMConstants.CANMMMessageType.Intel_Standard:
                    return CANSignalType.Intel_Standard;

                case CANMMConstants.CANMMMessageType.Motorola_Forward_MSB:
                    return CANSignalType.Motorola_Forward_MSB;

                case CANMMConstants.CANMMMessageType.Motrola_Forward_LSB:
                    return CANSignalType.Motorola_Forward_LSB;

                case CANMMConstants.CANMMMessageType.Motorola_Backward:
                    return CANSignalType.Motorola_Backward;

                default:
                    return CANSignalType.Intel_Standard;
            }
        }

        private static bool isModeDependent(int rtiSignalType)
        {
            return CANMMConstants.ModeDependentSignal == rtiSignalType;
        }

        private void handleBusCoding(ref CANDatagram datagram, string messageName, IBnPhysicalSignals sigs, out IBusLPDU lpdu)
        {
            var identifier = new CAN_Identifier(ref datagram);

            // Cache hit: the layout is reused and only the payload is read again.
            if (this.cacheIBusLPDU.TryGet(identifier, out lpdu))
            {
                try
                {
                    lpdu.ReadFromPayload(datagram.rawBytes);
                }
                catch (BusLPDUException)
                {
                    // A payload that cannot be read leaves no signal of this datagram valid,
                    // rather than the values of the last successful read.
                    lpdu.ReadFromPayload(new byte[0]);
                }

                return;
            }

            // The body runs once; break lets status frames skip building a layout and use the
            // shared bus-status definition instead.
            bool b = true;
            while (b)
            {
                b = false;

                if (datagram.frameType == CANFrameType.CAN_STATUS)
                {
                    lpdu = CANBusStatusMessageDefinition.CANBusStatusMessage;
                    break;
                }

                try
                {
                    // Each physical signal becomes one layout signal whose start bit, length, byte
                    // order and mode flags come from the database.
                    lpdu = new BusLPDU(messageName);

                    for (var i = 0; i < sigs.Count; i++)
                    {
                        object item = sigs.Item(i);

                        var msgSignal = (IBnPhysicalSignal)item;
                        var canSignal = (IBnCANPhysicalSignal)item;

                        var signal = lpdu.NewSignal(
                            msgSignal.Name,
                            msgSignal.Unit,
                            (uint)msgSignal.SignalStartBit,
                            (byte)msgSignal.Length,
                            convertSignalType((CANMMConstants.CANMMMessageType)canSignal.ByteLayout),
                            canSignal.IsModeManager,
                            isModeDependent(canSignal.Type),
                            (long)canSignal.ModeIndex);

                        // Every signal gets a linear factor/offset coding; signals with value-name
                        // pairs also get a text coding that maps raw values to names.
                        var cdLin = signal.AddCoding("CAN linear coding", canSignal.DataType, (uint)msgSignal.Length, "");
                        cdLin.AddFactorOffset(canSignal.Factor, msgSignal.Offset, msgSignal.Unit);

                        lpdu.AddSignal(signal);

                        if (canSignal.ValueNamePairs.Count > 0)
                        {
                            var cdTxt = signal.AddCoding("CAN text coding", canSignal.DataType, (uint)msgSignal.Length, "");

                            foreach (IBnPhysicalSignalVNPair pair in canSignal.ValueNamePairs)
                            {
                                cdTxt.AddText((long)pair.Value, pair.Name, msgSignal.Unit);
                            }
                        }
                    }
                }
                catch (BusLPDUException)
                {
                    // A coding failure swaps the partly built layout for a placeholder, which is
                    // then cached like a real one.
                    lpdu = new BusLPDU("unconvertible message");
                }
            }

            // Stored before the payload is read, so a failed read still leaves the layout cached
            // for later datagrams.
            this.cacheIBusLPDU[identifier] = lpdu;

            try
            {
                lpdu.ReadFromPayload(datagram.rawBytes);
            }
            catch (BusLPDUException)
            {
                // Same reset as in the cache-hit path.
                lpdu.ReadFromPayload(new byte[0]);
            }
        }

        /// <summary>
        /// Database ID, database name and blockset type follow the same cache-then-internal-decoder
        /// pattern as GetControllerName.
        /// </summary>
        public int GetDatabaseID(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);

            int id;
            if (!this.clusterIDs.TryGet(identifier, out id))
            {
                id = this.internalDecoder.GetClusterID(ref identifier);
                this.clusterIDs[identifier] = id;
            }

            return id;
        }

        public string GetDatabaseName(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);

            string name;
            if (!this.clusterNames.TryGet(identifier, out name))
            {
                name = this.internalDecoder.GetClusterName(ref identifier);
                this.clusterNames[identifier] = name;
            }

            return name;
        }

        public string GetBlocksetType(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);

            string type;
            if (!this.messageTypes.TryGet(identifier, out type))
            {
                type = this.internalDecoder.GetMessageType(ref identifier);
                this.messageTypes[identifier] = type;
            }

            return type;
        }

        public CAN_Identifier GetIdentifier(ref CANDatagram datagram)
        {
            return new CAN_Identifier(ref datagram);
        }

        /// <summary>
        /// Builds the key from its parts, for callers that have no datagram at hand.
        /// </summary>
        internal static CAN_Identifier GetIdentifier(Direction direction, uint id, byte controllerID, IdFormat format)
        {
            return new CAN_Identifier(direction, id, controllerID, format);
        }

        public string GetIconName(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);

            var type = AlienHelper.Convert<torneTec.BusNavigator.Automation.MessageType, MessageType>(internalDecoder.GetEnumMessageType(ref identifier));

            // The resource service is fetched on each call; the icon depends on message type,
            // direction and frame type, not on the payload.
            var service = BusNavigatorServiceProvider.GetService<IResourceService>();
            var param = new MessageIconParams(new CANMessageIconParams(type, datagram.direction, datagram.frameType));

            return service.GetMessageIconName(param);
        }

        public double GetMonitorTimestamp(ref CANDatagram datagram)
        {
            // Monitor and measurement timestamps are the same value, the datagram's online
            // timestamp.
            return datagram.onlineTimestamp;
        }

        public double GetMeasurementTimestamp(ref CANDatagram datagram)
        {
            return datagram.onlineTimestamp;
        }

        /// <summary>
        /// The count is that of the built layout, as GetSignals returns it, so a message whose
        /// layout the coding library cannot build has no signal rows.
        /// </summary>
        public int GetSignalCount(ref CANDatagram datagram)
        {
            var identifier = new CAN_Identifier(ref datagram);
            var message = internalDecoder.GetMessage(ref identifier);

            if (message != null)
            {
                // Counting this way builds the whole signal array and also refills the cached
                // layout from this datagram's payload.
                return this.GetSignals(ref datagram).Length;
            }

            return 0;
        }

        public DisplayColor GetColor(ref CANDatagram datagram)
        {
            // Error frames are red and status frames green; every other frame type has no colour.
            if (datagram.frameType == CANFrameType.CAN_ERROR)
            {
                return DisplayColor.Red;
            }

            if (datagram.frameType == CANFrameType.CAN_STATUS)
            {
                return DisplayColor.Green;
            }

            return DisplayColor.None;
        }

        public DateTime GetDate(ref CANDatagram datagram)
        {
            var start = this.timeInfo.OnlineStart;

            // A NaN timestamp yields DateTime.MinValue; otherwise it counts seconds from
            // OnlineStart, so a start of 10:00:00 and a timestamp of 2.5 give 10:00:02.5.
            if (double.IsNaN(datagram.onlineTimestamp))
            {
                return DateTime.MinValue;
            }

            return start.AddSeconds(datagram.onlineTimestamp);
        }

        /// <summary>
        /// Returns the same full DateTime as GetDate, including the NaN case.
        /// </summary>
        public DateTime GetTime(ref CANDatagram datagram)
        {
            var start = this.timeInfo.OnlineStart;

            if (double.IsNaN(datagram.onlineTimestamp))
            {
                return DateTime.MinValue;
            }

            return start.AddSeconds(datagram.onlineTimestamp);
        }
    }
}
