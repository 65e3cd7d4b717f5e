/*
 * Declares decoders that read display fields out of CAN, FlexRay frame, FlexRay PDU and LIN
 * datagrams. Each getter takes the datagram by ref and returns a single field, such as name,
 * identifier, signals, color or a timestamp, and most getters match a member of the Property enum.
 * The FlexRay PDU decoder has the largest set, including frame header bits, CRC, cycle count and
 * channel. In each of the four decoders, a signal array getter is paired with a separate count
 * getter.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    public interface ICANDatagramDecoder
    {
        string GetName(ref CANDatagram datagram);
        CAN_Identifier GetIdentifier(ref CANDatagram datagram);
        string GetControllerName(ref CANDatagram datagram);
        Signal[] GetSignals(ref CANDatagram datagram);
        /// <summary>
        /// Lets a caller get the number of signals without asking GetSignals for the array.
        /// </summary>
        int GetSignalCount(ref CANDatagram datagram);
        DisplayColor GetColor(ref CANDatagram datagram);
        int GetDatabaseID(ref CANDatagram datagram);
        string GetDatabaseName(ref CANDatagram datagram);
        /// <summary>
        /// Monitor and measurement timestamps are two separate doubles, matching the
        /// MonitorTimestamp and MeasurementTimestamp properties.
        /// </summary>
        double GetMonitorTimestamp(ref CANDatagram datagram);
        double GetMeasurementTimestamp(ref CANDatagram datagram);
        string GetBlocksetType(ref CANDatagram datagram);
        string GetIconName(ref CANDatagram datagram);
        /// <summary>
        /// Date and time come from separate DateTime getters, matching the Date and Time
        /// properties.
        /// </summary>
        System.DateTime GetDate(ref CANDatagram datagram);
        System.DateTime GetTime(ref CANDatagram datagram);
    }

    public interface IFLXDatagramDecoder
    {
        string GetName(ref FLXDatagram datagram);
        /// <summary>
        /// Takes a parameter, so it overloads object.GetType rather than hiding it; GetType() with
        /// no argument still returns the runtime type.
        /// </summary>
        string GetType(ref FLXDatagram datagram);
        FLX_Identifier GetIdentifier(ref FLXDatagram datagram);
        FLX_InternalIdentifier GetInternalIdentifier(ref FLXDatagram datagram);
        DisplayColor GetColor(ref FLXDatagram datagram);
        Signal[] GetSignals(ref FLXDatagram datagram);
        int GetSignalCount(ref FLXDatagram datagram);
        /// <summary>
        /// Cycle repetition is also read by the PDU decoder, and its Property member has no header
        /// text.
        /// </summary>
        byte GetCycleRepetition(ref FLXDatagram datagram);
        string GetClusterName(ref FLXDatagram datagram);
        string GetIconName(ref FLXDatagram datagram);
        double GetMonitorTimestamp(ref FLXDatagram datagram);
        double GetMeasurementTimestamp(ref FLXDatagram datagram);
        System.DateTime GetDate(ref FLXDatagram datagram);
        System.DateTime GetTime(ref FLXDatagram datagram);
    }

    /// <summary>
    /// Unlike the frame decoder, it has no GetType, but it exposes online, application and delta
    /// timestamps, direction, channel and the header bits.
    /// </summary>
    public interface IFLX_PDUDatagramDecoder
    {
        FLX_PDU_Identifier GetIdentifier(ref FLX_PDUDatagram datagram);
        string GetName(ref FLX_PDUDatagram datagram);
        Signal[] GetSignals(ref FLX_PDUDatagram datagram);
        int GetSignalCount(ref FLX_PDUDatagram datagram);
        byte GetDataLengthCode(ref FLX_PDUDatagram datagram);
        DisplayColor GetColor(ref FLX_PDUDatagram datagram);
        FLX_PDU_InternalIdentifier GetInternalIdentifier(ref FLX_PDUDatagram datagram);
        string GetIconName(ref FLX_PDUDatagram datagram);
        System.DateTime GetDate(ref FLX_PDUDatagram datagram);
        System.DateTime GetTime(ref FLX_PDUDatagram datagram);
        /// <summary>
        /// GetId returns a ushort while GetIdentifier returns FLX_PDU_Identifier; the Property enum
        /// also keeps Id and Identifier apart.
        /// </summary>
        ushort GetId(ref FLX_PDUDatagram datagram);
        byte GetClusterID(ref FLX_PDUDatagram datagram);
        Direction GetDirection(ref FLX_PDUDatagram datagram);
        double GetOnlineTimestamp(ref FLX_PDUDatagram datagram);
        double GetApplicationTimestamp(ref FLX_PDUDatagram datagram);
        double GetDeltatime(ref FLX_PDUDatagram datagram);
        FLXChannel GetChannel(ref FLX_PDUDatagram datagram);
        /// <summary>
        /// Each of the four header bits is read as a bool through its own getter, and each has its
        /// own Property member.
        /// </summary>
        bool GetPayloadPreambleBit(ref FLX_PDUDatagram datagram);
        bool GetNullFrameBit(ref FLX_PDUDatagram datagram);
        bool GetSyncBit(ref FLX_PDUDatagram datagram);
        bool GetStartUpBit(ref FLX_PDUDatagram datagram);
        ushort GetCrcHeader(ref FLX_PDUDatagram datagram);
        byte GetCycleCount(ref FLX_PDUDatagram datagram);
        /// <summary>
        /// Kept apart from GetMessageStatus; the two are labeled Frame Status Supported and Frame
        /// Status.
        /// </summary>
        bool GetMessageStatusSupported(ref FLX_PDUDatagram datagram);
        FLXMessageStatus GetMessageStatus(ref FLX_PDUDatagram datagram);
        byte GetCycleRepetition(ref FLX_PDUDatagram datagram);
        string GetClusterName(ref FLX_PDUDatagram datagram);
        double GetMonitorTimestamp(ref FLX_PDUDatagram datagram);
        double GetMeasurementTimestamp(ref FLX_PDUDatagram datagram);
    }

    /// <summary>
    /// Has the CAN decoder's getters plus GetType, which returns LINType and, like the FlexRay one,
    /// overloads object.GetType.
    /// </summary>
    public interface ILINDatagramDecoder
    {
        string GetBlocksetType(ref LINDatagram datagram);
        string GetName(ref LINDatagram datagram);
        string GetControllerName(ref LINDatagram datagram);
        Signal[] GetSignals(ref LINDatagram datagram);
        int GetSignalCount(ref LINDatagram datagram);
        DisplayColor GetColor(ref LINDatagram datagram);
        LIN_Identifier GetIdentifier(ref LINDatagram datagram);
        int GetDatabaseID(ref LINDatagram datagram);
        string GetDatabaseName(ref LINDatagram datagram);
        LINType GetType(ref LINDatagram datagram);
        double GetMonitorTimestamp(ref LINDatagram datagram);
        double GetMeasurementTimestamp(ref LINDatagram datagram);
        string GetIconName(ref LINDatagram datagram);
        System.DateTime GetDate(ref LINDatagram datagram);
        System.DateTime GetTime(ref LINDatagram datagram);
    }
}
