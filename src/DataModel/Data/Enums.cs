namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Direction of a monitored message as seen from the monitoring controller.
    /// </summary>
    public enum Direction
    {
        NotInit,
        RX,
        TX,
        TX_TRIGGER
    }

    /// <summary>
    /// CAN identifier format: 11 bit standard or 29 bit extended.
    /// </summary>
    public enum IdFormat
    {
        Standard,
        Extended
    }

    /// <summary>
    /// State of the CAN controller when the datagram was recorded.
    /// </summary>
    public enum BusStatus
    {
    }

    /// <summary>
    /// Kind of CAN record: a data frame, an error frame or a status event of the controller.
    /// </summary>
    public enum CANFrameType
    {
        CAN_DATA,
        CAN_ERROR,
        CAN_STATUS
    }

    /// <summary>
    /// Kind of LIN record: a frame on the bus or an event of the LIN controller.
    /// </summary>
    public enum LINFrameType
    {
        Data,
        Event
    }

    /// <summary>
    /// Configured kind of a LIN frame. Apart from NONE (no configured message) the names equal
    /// those of the configuration's LIN frame kinds, because they are mapped by name.
    /// </summary>
    public enum LINType
    {
        NONE,
        Unconditional,
        EventTriggered,
        Sporadic,
        Diagnostic
    }

    /// <summary>
    /// Event reported by the LIN controller in an event record (None in a data frame).
    /// </summary>
    public enum EventID
    {
        None,
        Go2Sleep,
        SleepMode,
        GoToSleepTimeout,
        SlaveNotPresent,
        NullLength
    }

    /// <summary>
    /// Detail of a LIN controller event.
    /// </summary>
    public enum EventIDDetail
    {
    }

    /// <summary>
    /// Reception state of a LIN frame.
    /// </summary>
    public enum FrameStatus
    {
        ValidChecksum,
        NoResponse,
        ChecksumError,
        ByteFrameError
    }

    /// <summary>
    /// Checksum model used for a LIN frame.
    /// </summary>
    public enum ChecksumMode
    {
    }

    /// <summary>
    /// FlexRay channel a frame was received on.
    /// </summary>
    public enum FLXChannel
    {
        flxChannelA,
        flxChannelB
    }

    /// <summary>
    /// Status of a FlexRay frame slot.
    /// </summary>
    public enum FLXMessageStatus
    {
        invalid,
        Active
    }

    /// <summary>
    /// Kind of a PDU in a FlexRay frame: Static and Mux are placed directly in the frame,
    /// MuxStatic and Dynamic are the static and dynamic parts of a multiplexed PDU; NM and
    /// NM_PENDING are network-management PDUs.
    /// </summary>
    public enum PDUType
    {
        Static,
        Mux,
        MuxStatic,
        Dynamic,
        NM,
        NM_PENDING
    }
}
