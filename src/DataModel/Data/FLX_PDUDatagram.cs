namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// One PDU cut out of a FlexRay frame. The frame is shared through a Reference, so all PDUs
    /// of one frame read the same frame value.
    /// </summary>
    public struct FLX_PDUDatagram
    {
        public Reference<FLXDatagram> source;
        public byte pduIndex;
        public byte subPDUIndex;
        public PDUType type;
        public byte[] rawBytes;

        public FLX_PDUDatagram(byte pduIndex, byte subPDUIndex, PDUType type, byte[] rawBytes, Reference<FLXDatagram> source)
        {
            this.pduIndex = pduIndex;
            this.subPDUIndex = subPDUIndex;
            this.type = type;
            this.rawBytes = rawBytes;
            this.source = source;
        }
    }
}
