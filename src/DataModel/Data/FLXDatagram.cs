/*
 * Holds one FlexRay frame as a mutable struct of public fields, with no checks; FLX_PDUDatagram
 * reaches it through a Reference, so the PDUs of one frame share it.
 */
namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// One monitored FlexRay frame; id is the slot.
    /// </summary>
    public struct FLXDatagram
    {
        public ushort id;
        public byte clusterID;
        public FLXChannel channel;
        public byte cycleCount;
        public byte dataLengthCode;
        public double onlineTimestamp;
        public double applicationTimestamp;
        public double deltatime;
        public Direction direction;
        public bool payloadPreambleBit;
        public bool nullFrameBit;
        public bool syncBit;
        public bool startUpBit;
        public ushort crcHeader;
        public bool messageStatusSupported;
        public FLXMessageStatus messageStatus;
        /// <summary>
        /// Copying the struct copies this array reference, so both copies share one byte buffer.
        /// </summary>
        public byte[] rawBytes;
    }
}
