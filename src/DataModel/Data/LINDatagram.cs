/*
 * Carries one LIN frame or controller event as a mutable struct of public fields, with no
 * constructor, so any unset field keeps its default.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// One monitored LIN record (frame or controller event).
    /// </summary>
    public struct LINDatagram
    {
        public byte id;
        public byte controllerID;
        public byte dataLengthCode;
        public Direction direction;
        public EventID eventID;
        public EventIDDetail eventSubID;
        public double onlineTimestamp;
        public double applicationTimestamp;
        public double deltatime;
        /// <summary>
        /// Copying the struct copies only this array reference, not the bytes.
        /// </summary>
        public byte[] rawBytes;
        public FrameStatus frameStatus;
        public byte checksum;
        public ChecksumMode checksumMode;
        public LINFrameType frameType;
    }
}
