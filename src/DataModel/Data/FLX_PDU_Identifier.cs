/*
 * Extends a configured frame key with the PDU's index, sub-index and kind. Equality, hashing and
 * ordering each start from the frame identifier's own member and then add the three PDU fields.
 * ToString also starts from the frame identifier's text.
 */
using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Identifies a PDU as configured: the frame's identifier plus the PDU's place and kind in
    /// the frame.
    /// </summary>
    public struct FLX_PDU_Identifier : IEquatable<FLX_PDU_Identifier>, IComparable<FLX_PDU_Identifier>, IComparable
    {
        public FLX_Identifier frameIdentifier;
        public byte pduIndex;
        public byte subPDUIndex;
        public PDUType pduType;

        public FLX_PDU_Identifier(FLX_Identifier frameIdentifier, byte pduIndex, byte subPDUIndex, PDUType pduType)
        {
            this.frameIdentifier = frameIdentifier;
            this.pduIndex = pduIndex;
            this.subPDUIndex = subPDUIndex;
            this.pduType = pduType;
        }

        public bool Equals(FLX_PDU_Identifier other)
        {
            return frameIdentifier.Equals(other.frameIdentifier) && pduIndex == other.pduIndex
                && subPDUIndex == other.subPDUIndex && pduType == other.pduType;
        }

        public override bool Equals(object obj)
        {
            return obj is FLX_PDU_Identifier && Equals((FLX_PDU_Identifier)obj);
        }

        public override int GetHashCode()
        {
            // The frame hash is multiplied by 31, and the PDU fields are added packed as index in
            // bits 0–7, sub-index in 8–15 and kind from bit 16. For example, index 1, sub-index 0,
            // Mux (1) adds 0x10001.
            return frameIdentifier.GetHashCode() * 31 + (pduIndex | (subPDUIndex << 8) | ((int)pduType << 16));
        }

        public int CompareTo(FLX_PDU_Identifier other)
        {
            // Frame order decides first, so all PDUs of one frame sort together. After that comes
            // index, then kind, then sub-index, so the parts sharing one index stay adjacent:
            // index 1 Mux, index 1 Dynamic 1.0, index 1 Dynamic 1.1, then index 2.
            int result = frameIdentifier.CompareTo(other.frameIdentifier);
            if (result == 0)
                result = pduIndex.CompareTo(other.pduIndex);
            if (result == 0)
                result = pduType.CompareTo(other.pduType);
            if (result == 0)
                result = subPDUIndex.CompareTo(other.subPDUIndex);
            return result;
        }

        /// <summary>
        /// obj must be a boxed FLX_PDU_Identifier; the unboxing cast throws for null or any other
        /// type.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((FLX_PDU_Identifier)obj);
        }

        /// <summary>
        /// The frame identifier, then the PDU kind and index ("index.subindex" for dynamic parts),
        /// e.g. "0x012 3 flxChannelA Mux 1".
        /// </summary>
        public override string ToString()
        {
            // Only Dynamic PDUs print the sub-index, e.g. index 2, sub-index 1 gives "... Dynamic
            // 2.1". Other kinds leave it out even when it is not zero.
            if (pduType == PDUType.Dynamic)
                return String.Format("{0} {1} {2}.{3}", frameIdentifier, pduType, pduIndex, subPDUIndex);
            return String.Format("{0} {1} {2}", frameIdentifier, pduType, pduIndex);
        }
    }
}
