using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// Identifies a FlexRay frame as configured: slot and channel with either the cycle count
    /// (frames bound to one cycle) or the cycle repetition and base cycle (frames repeated over
    /// cycles; all their cycles share one identifier). cycleRepetition is 0 for the first kind.
    /// </summary>
    public struct FLX_Identifier : IEquatable<FLX_Identifier>, IComparable<FLX_Identifier>, IComparable
    {
        public ushort id;
        public byte cycleCount;
        public byte cycleRepetition;
        public byte baseCycle;
        public FLXChannel channel;

        public FLX_Identifier(ushort id, byte cycleCount, FLXChannel channel)
        {
            this.id = id;
            this.cycleCount = cycleCount;
            this.cycleRepetition = 0;
            this.baseCycle = 0;
            this.channel = channel;
        }

        public FLX_Identifier(ushort id, byte cycleRepetition, byte baseCycle, FLXChannel channel)
        {
            this.id = id;
            this.cycleCount = 0;
            this.cycleRepetition = cycleRepetition;
            this.baseCycle = baseCycle;
            this.channel = channel;
        }

        public bool Equals(FLX_Identifier other)
        {
            return id == other.id && cycleCount == other.cycleCount && cycleRepetition == other.cycleRepetition
                && baseCycle == other.baseCycle && channel == other.channel;
        }

        public override bool Equals(object obj)
        {
            return obj is FLX_Identifier && Equals((FLX_Identifier)obj);
        }

        public override int GetHashCode()
        {
            return id ^ (cycleCount << 16) ^ (cycleRepetition << 24) ^ (baseCycle << 8) ^ ((int)channel << 30);
        }

        /// <summary>
        /// Slot first, then the cycle (cycle count or base cycle), the repetition and the channel;
        /// the last step keeps the order consistent with Equals.
        /// </summary>
        public int CompareTo(FLX_Identifier other)
        {
            int result = id.CompareTo(other.id);
            if (result == 0)
                result = (cycleRepetition == 0 ? cycleCount : baseCycle).CompareTo(other.cycleRepetition == 0 ? other.cycleCount : other.baseCycle);
            if (result == 0)
                result = cycleRepetition.CompareTo(other.cycleRepetition);
            if (result == 0)
                result = channel.CompareTo(other.channel);
            if (result == 0)
                result = (cycleCount | (baseCycle << 8)).CompareTo(other.cycleCount | (other.baseCycle << 8));
            return result;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((FLX_Identifier)obj);
        }

        /// <summary>
        /// Hex slot as in the ID column, then the cycle ("base/repetition" for repeated frames) and
        /// the channel, e.g. "0x012 3 flxChannelA" or "0x012 1/4 flxChannelA".
        /// </summary>
        public override string ToString()
        {
            if (cycleRepetition == 0)
                return String.Format("0x{0:x3} {1} {2}", id, cycleCount, channel);
            return String.Format("0x{0:x3} {1}/{2} {3}", id, baseCycle, cycleRepetition, channel);
        }
    }
}
