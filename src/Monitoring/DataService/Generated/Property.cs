/*
 * Lists the datagram fields that can be shown, sorted or indexed. Each member carries one
 * BusTypeAttribute per bus type it applies to, naming that bus type and its header text, so the
 * same field can have a different label on different buses. The numbers are written out and run
 * without gaps from 0 to 42. Members with no attribute for a bus type do not apply to it, and some
 * members have null instead of header text.
 */
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Submarine;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public enum Property
    {
        /// <summary>
        /// The same field is labeled "ID" on CAN and D2XX but "Frame ID" on FlexRay and Analyzer.
        /// </summary>
        [BusTypeAttribute(BusType.CAN, "ID")]
        [BusTypeAttribute(BusType.D2XX, "ID")]
        [BusTypeAttribute(BusType.FlexRay, "Frame ID")]
        [BusTypeAttribute(BusType.Analyzer, "Frame ID")]
        Id = 0,
        /// <summary>
        /// CAN only.
        /// </summary>
        [BusTypeAttribute(BusType.CAN, "ID Format")]
        IdFormat = 1,
        [BusTypeAttribute(BusType.CAN, "Dir")]
        [BusTypeAttribute(BusType.D2XX, "Dir")]
        [BusTypeAttribute(BusType.FlexRay, "Dir")]
        [BusTypeAttribute(BusType.Analyzer, "Dir")]
        Direction = 2,
        /// <summary>
        /// CAN only; no other bus type lists a bus status.
        /// </summary>
        [BusTypeAttribute(BusType.CAN, "Bus Status")]
        BusStatus = 3,
        /// <summary>
        /// CAN and D2XX only, as are ControllerName, DatabaseID, DatabaseName and BlocksetType
        /// below.
        /// </summary>
        [BusTypeAttribute(BusType.CAN, "Controller ID")]
        [BusTypeAttribute(BusType.D2XX, "Controller ID")]
        ControllerID = 4,
        [BusTypeAttribute(BusType.CAN, "DLC")]
        [BusTypeAttribute(BusType.FlexRay, "DLC")]
        [BusTypeAttribute(BusType.D2XX, "DLC")]
        [BusTypeAttribute(BusType.Analyzer, "DLC")]
        DataLengthCode = 5,
        /// <summary>
        /// Online, application and delta times are listed for all four bus types, but among the
        /// decoders only the FlexRay PDU one has getters for them.
        /// </summary>
        [BusTypeAttribute(BusType.CAN, "Online Time")]
        [BusTypeAttribute(BusType.FlexRay, "Online Time")]
        [BusTypeAttribute(BusType.D2XX, "Online Time")]
        [BusTypeAttribute(BusType.Analyzer, "Online Time")]
        OnlineTimestamp = 6,
        [BusTypeAttribute(BusType.CAN, "Application Time")]
        [BusTypeAttribute(BusType.D2XX, "Application Time")]
        [BusTypeAttribute(BusType.Analyzer, "Application Time")]
        [BusTypeAttribute(BusType.FlexRay, "Application Time")]
        ApplicationTimestamp = 7,
        [BusTypeAttribute(BusType.CAN, "Delta Time")]
        [BusTypeAttribute(BusType.FlexRay, "Delta Time")]
        [BusTypeAttribute(BusType.D2XX, "Delta Time")]
        [BusTypeAttribute(BusType.Analyzer, "Delta Time")]
        Deltatime = 8,
        /// <summary>
        /// The enum name is RawBytes, but every bus type shows it under the header "Data".
        /// </summary>
        [BusTypeAttribute(BusType.Analyzer, "Data")]
        [BusTypeAttribute(BusType.CAN, "Data")]
        [BusTypeAttribute(BusType.D2XX, "Data")]
        [BusTypeAttribute(BusType.FlexRay, "Data")]
        RawBytes = 9,
        [BusTypeAttribute(BusType.Analyzer, "Name")]
        [BusTypeAttribute(BusType.CAN, "Name")]
        [BusTypeAttribute(BusType.D2XX, "Name")]
        [BusTypeAttribute(BusType.FlexRay, "Name")]
        Name = 10,
        /// <summary>
        /// Kept apart from Id: the FlexRay PDU decoder returns Id as a ushort and Identifier as a
        /// structured type.
        /// </summary>
        [BusTypeAttribute(BusType.Analyzer, "Identifier")]
        [BusTypeAttribute(BusType.CAN, "Identifier")]
        [BusTypeAttribute(BusType.D2XX, "Identifier")]
        [BusTypeAttribute(BusType.FlexRay, "Identifier")]
        Identifier = 11,
        [BusTypeAttribute(BusType.CAN, "Controller Name")]
        [BusTypeAttribute(BusType.D2XX, "Controller Name")]
        ControllerName = 12,
        /// <summary>
        /// Null header text for all four bus types; the decoders return this field as a Signal
        /// array.
        /// </summary>
        [BusTypeAttribute(BusType.Analyzer, null)]
        [BusTypeAttribute(BusType.CAN, null)]
        [BusTypeAttribute(BusType.D2XX, null)]
        [BusTypeAttribute(BusType.FlexRay, null)]
        Signals = 13,
        /// <summary>
        /// Null header text for all four bus types, like Signals.
        /// </summary>
        [BusTypeAttribute(BusType.CAN, null)]
        [BusTypeAttribute(BusType.D2XX, null)]
        [BusTypeAttribute(BusType.FlexRay, null)]
        [BusTypeAttribute(BusType.Analyzer, null)]
        SignalCount = 14,
        [BusTypeAttribute(BusType.CAN, "Color")]
        [BusTypeAttribute(BusType.Analyzer, "Color")]
        [BusTypeAttribute(BusType.FlexRay, "Color")]
        [BusTypeAttribute(BusType.D2XX, "Color")]
        Color = 15,
        [BusTypeAttribute(BusType.CAN, "Database ID")]
        [BusTypeAttribute(BusType.D2XX, "Database ID")]
        DatabaseID = 16,
        [BusTypeAttribute(BusType.CAN, "Database Name")]
        [BusTypeAttribute(BusType.D2XX, "Database Name")]
        DatabaseName = 17,
        /// <summary>
        /// MonitoringConstants.DefaultSortingProperty points at this member.
        /// </summary>
        [BusTypeAttribute(BusType.CAN, "Monitor Time")]
        [BusTypeAttribute(BusType.FlexRay, "Monitor Time")]
        [BusTypeAttribute(BusType.Analyzer, "Monitor Time")]
        [BusTypeAttribute(BusType.D2XX, "Monitor Time")]
        MonitorTimestamp = 18,
        [BusTypeAttribute(BusType.CAN, "Measurement Time")]
        [BusTypeAttribute(BusType.FlexRay, "Measurement Time")]
        [BusTypeAttribute(BusType.D2XX, "Measurement Time")]
        [BusTypeAttribute(BusType.Analyzer, "Measurement Time")]
        MeasurementTimestamp = 19,
        [BusTypeAttribute(BusType.D2XX, "Blockset Type")]
        [BusTypeAttribute(BusType.CAN, "Blockset Type")]
        BlocksetType = 20,
        [BusTypeAttribute(BusType.CAN, "Icon Name")]
        [BusTypeAttribute(BusType.Analyzer, "Icon Name")]
        [BusTypeAttribute(BusType.FlexRay, "Icon Name")]
        [BusTypeAttribute(BusType.D2XX, "Icon Name")]
        IconName = 21,
        [BusTypeAttribute(BusType.CAN, "Date")]
        [BusTypeAttribute(BusType.D2XX, "Date")]
        [BusTypeAttribute(BusType.FlexRay, "Date")]
        [BusTypeAttribute(BusType.Analyzer, "Date")]
        Date = 22,
        [BusTypeAttribute(BusType.CAN, "Time")]
        [BusTypeAttribute(BusType.FlexRay, "Time")]
        [BusTypeAttribute(BusType.D2XX, "Time")]
        [BusTypeAttribute(BusType.Analyzer, "Time")]
        Time = 23,
        /// <summary>
        /// From here to ClusterName, members apply to FlexRay and Analyzer, except Type, which D2XX
        /// also uses.
        /// </summary>
        [BusTypeAttribute(BusType.FlexRay, "Cluster ID")]
        [BusTypeAttribute(BusType.Analyzer, "Cluster ID")]
        ClusterID = 24,
        [BusTypeAttribute(BusType.FlexRay, "Channel")]
        [BusTypeAttribute(BusType.Analyzer, "Channel")]
        Channel = 25,
        [BusTypeAttribute(BusType.FlexRay, "Payload Preamble Bit")]
        [BusTypeAttribute(BusType.Analyzer, "Payload Preamble Bit")]
        PayloadPreambleBit = 26,
        [BusTypeAttribute(BusType.FlexRay, "Null Frame Bit")]
        [BusTypeAttribute(BusType.Analyzer, "Null Frame Bit")]
        NullFrameBit = 27,
        [BusTypeAttribute(BusType.Analyzer, "Sync Bit")]
        [BusTypeAttribute(BusType.FlexRay, "Sync Bit")]
        SyncBit = 28,
        [BusTypeAttribute(BusType.Analyzer, "Startup Bit")]
        [BusTypeAttribute(BusType.FlexRay, "Startup Bit")]
        StartUpBit = 29,
        [BusTypeAttribute(BusType.FlexRay, "CRC Header")]
        [BusTypeAttribute(BusType.Analyzer, "CRC Header")]
        CrcHeader = 30,
        [BusTypeAttribute(BusType.FlexRay, "Cycle Count")]
        [BusTypeAttribute(BusType.Analyzer, "Cycle Count")]
        CycleCount = 31,
        /// <summary>
        /// Named MessageStatusSupported but labeled "Frame Status Supported".
        /// </summary>
        [BusTypeAttribute(BusType.Analyzer, "Frame Status Supported")]
        [BusTypeAttribute(BusType.FlexRay, "Frame Status Supported")]
        MessageStatusSupported = 32,
        /// <summary>
        /// Named MessageStatus but labeled "Frame Status"; it differs from FrameStatus below, which
        /// is D2XX only and labeled "Status".
        /// </summary>
        [BusTypeAttribute(BusType.Analyzer, "Frame Status")]
        [BusTypeAttribute(BusType.FlexRay, "Frame Status")]
        MessageStatus = 33,
        /// <summary>
        /// Not used on CAN; the FlexRay and LIN decoders expose a GetType getter.
        /// </summary>
        [BusTypeAttribute(BusType.Analyzer, "Type")]
        [BusTypeAttribute(BusType.FlexRay, "Type")]
        [BusTypeAttribute(BusType.D2XX, "Type")]
        Type = 34,
        /// <summary>
        /// Null header text on both bus types that list it.
        /// </summary>
        [BusTypeAttribute(BusType.FlexRay, null)]
        [BusTypeAttribute(BusType.Analyzer, null)]
        InternalIdentifier = 35,
        /// <summary>
        /// Null header text, though both FlexRay decoders have a getter for it.
        /// </summary>
        [BusTypeAttribute(BusType.FlexRay, null)]
        [BusTypeAttribute(BusType.Analyzer, null)]
        CycleRepetition = 36,
        [BusTypeAttribute(BusType.FlexRay, "Cluster Name")]
        [BusTypeAttribute(BusType.Analyzer, "Cluster Name")]
        ClusterName = 37,
        /// <summary>
        /// The remaining members apply to D2XX only.
        /// </summary>
        [BusTypeAttribute(BusType.D2XX, "Event")]
        EventID = 38,
        [BusTypeAttribute(BusType.D2XX, "Event Detail")]
        EventSubID = 39,
        [BusTypeAttribute(BusType.D2XX, "Status")]
        FrameStatus = 40,
        [BusTypeAttribute(BusType.D2XX, "Checksum")]
        Checksum = 41,
        [BusTypeAttribute(BusType.D2XX, "Checksum Mode")]
        ChecksumMode = 42,
    }
}
