/*
 * Key for a FlexRay frame as received, built from three fields copied from a datagram or passed in
 * directly. Equality and hashing both use exactly those three fields, so two keys for the same
 * slot, cycle and channel match in a dictionary.
 */
using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Identifies a FlexRay frame as received: slot, cycle count and channel. Used as key for
    /// the configuration lookups.
    /// </summary>
    public struct FLX_InternalIdentifier : IEquatable<FLX_InternalIdentifier>
    {
        public ushort slotID;
        public byte cycleCount;
        public FLXChannel channel;

        public FLX_InternalIdentifier(ushort slotID, byte cycleCount, FLXChannel channel)
        {
            this.slotID = slotID;
            this.cycleCount = cycleCount;
            this.channel = channel;
        }

        /// <summary>
        /// Takes the datagram by ref and reads only its id, cycleCount and channel.
        /// </summary>
        public FLX_InternalIdentifier(ref FLXDatagram datagram)
            : this(datagram.id, datagram.cycleCount, datagram.channel)
        {
        }

        public bool Equals(FLX_InternalIdentifier other)
        {
            return slotID == other.slotID && cycleCount == other.cycleCount && channel == other.channel;
        }

        public override bool Equals(object obj)
        {
            return obj is FLX_InternalIdentifier && Equals((FLX_InternalIdentifier)obj);
        }

        public override int GetHashCode()
        {
            // Each field gets its own bit range: slot in bits 0–15, cycle count in 16–23, channel
            // from bit 24. For example, slot 0x12, cycle 3 on flxChannelB (1) gives 0x01030012, so
            // different slot and cycle pairs on the two channels get different hashes.
            return slotID | (cycleCount << 16) | ((int)channel << 24);
        }
    }
}
