/*
 * Key for a received PDU: the frame's internal identifier plus the PDU datagram's index, sub-index
 * and type. Equality checks all four parts, and the hash uses the same packing as the configured
 * PDU identifier. It defines equality only, no ordering.
 */
using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Identifies a PDU as received: the frame's internal identifier plus the PDU's place and
    /// kind in the frame. Used as key for the PDU lookups.
    /// </summary>
    public struct FLX_PDU_InternalIdentifier : IEquatable<FLX_PDU_InternalIdentifier>
    {
        public FLX_InternalIdentifier frameIdentifier;
        public byte pduIndex;
        public byte subPDUIndex;
        public PDUType pduType;

        public FLX_PDU_InternalIdentifier(FLX_InternalIdentifier frameIdentifier, byte pduIndex, byte subPDUIndex, PDUType pduType)
        {
            this.frameIdentifier = frameIdentifier;
            this.pduIndex = pduIndex;
            this.subPDUIndex = subPDUIndex;
            this.pduType = pduType;
        }

        /// <summary>
        /// Only the PDU fields come from the datagram; the caller passes the internal identifier of
        /// the frame the PDU was received in.
        /// </summary>
        public FLX_PDU_InternalIdentifier(FLX_InternalIdentifier frameIdentifier, FLX_PDUDatagram datagram)
            : this(frameIdentifier, datagram.pduIndex, datagram.subPDUIndex, datagram.type)
        {
        }

        public bool Equals(FLX_PDU_InternalIdentifier other)
        {
            return frameIdentifier.Equals(other.frameIdentifier) && pduIndex == other.pduIndex
                && subPDUIndex == other.subPDUIndex && pduType == other.pduType;
        }

        public override bool Equals(object obj)
        {
            return obj is FLX_PDU_InternalIdentifier && Equals((FLX_PDU_InternalIdentifier)obj);
        }

        public override int GetHashCode()
        {
            // The frame hash times 31 plus index in bits 0–7, sub-index in 8–15 and type from bit
            // 16. For example, index 2, sub-index 1, Dynamic (3) adds 0x30102.
            return frameIdentifier.GetHashCode() * 31 + (pduIndex | (subPDUIndex << 8) | ((int)pduType << 16));
        }
    }
}
