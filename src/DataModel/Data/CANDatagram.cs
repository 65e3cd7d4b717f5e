namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// One monitored CAN record (data frame, error frame or status event).
    /// </summary>
    public struct CANDatagram
    {
        public uint id;
        public IdFormat idFormat;
        public Direction direction;
        public BusStatus busStatus;
        public byte controllerID;
        public byte dataLengthCode;
        public double onlineTimestamp;
        public double applicationTimestamp;
        public double deltatime;
        public byte[] rawBytes;
        public CANFrameType frameType;
    }
}
