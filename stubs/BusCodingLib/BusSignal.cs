// Stands in for the signal coding library's signal (torneTec.BusCodingLib.IBusSignal): bit layout, raw value read from a payload, codings.
using System.Collections.Generic;

namespace torneTec.BusCodingLib
{
    /// <summary>A signal of an LPDU: its bits in the payload, its last raw value and its codings.</summary>
    public interface IBusSignal
    {
        string Name { get; }

        uint BitLength { get; }

        /// <summary>False when the last payload was too short or the signal's mode was not selected.</summary>
        bool SignalValueValid { get; }

        /// <summary>True when the last payload read set the value.</summary>
        bool UpdateBit { get; }

        bool IsTheMultiplexor { get; }

        bool IsModeDependent { get; }

        int NumCodings { get; }

        IBusCoding AddCoding(string name, BusCoding.BusCodingDataType sourceDataType, uint bitLength, string description);

        /// <summary>The raw value as the given type (NONE: the signal's own signedness); null when invalid.</summary>
        object GetSignalSourceValue(BusCoding.BusCodingDataType dataType, uint bitLength);

        /// <summary>The raw value converted by coding <paramref name="codingIndex"/>; null when invalid or no interval holds it.</summary>
        object GetSignalConvertedValue(int codingIndex, out IBusCodingCompuInterval interval);
    }

    internal class BusSignal : IBusSignal
    {
        private readonly List<BusCoding> codings = new List<BusCoding>();

        /// <summary>Payload bit positions (byte * 8 + bit, bit 0 = LSB of the byte), least significant value bit first.</summary>
        private readonly int[] bits;

        private ulong raw;

        internal BusSignal(BusLPDU owner, string name, string unit, int[] bits, bool isSigned, bool isMultiplexor, bool isModeDependent, long modeIndex)
        {
            this.Owner = owner;
            this.Name = name;
            this.Unit = unit;
            this.bits = bits;
            this.IsSigned = isSigned;
            this.IsTheMultiplexor = isMultiplexor;
            this.IsModeDependent = isModeDependent;
            this.ModeIndex = modeIndex;
        }

        internal BusLPDU Owner { get; private set; }

        internal string Unit { get; private set; }

        internal bool IsSigned { get; private set; }

        internal long ModeIndex { get; private set; }

        internal ulong Raw
        {
            get { return this.raw; }
        }

        public string Name { get; private set; }

        public uint BitLength
        {
            get { return (uint)this.bits.Length; }
        }

        public bool SignalValueValid { get; private set; }

        public bool UpdateBit { get; private set; }

        public bool IsTheMultiplexor { get; private set; }

        public bool IsModeDependent { get; private set; }

        public int NumCodings
        {
            get { return this.codings.Count; }
        }

        /// <summary>Highest payload byte the signal touches.</summary>
        internal int LastByte
        {
            get
            {
                var last = 0;
                foreach (var bit in this.bits)
                {
                    last = System.Math.Max(last, bit >> 3);
                }

                return last;
            }
        }

        public IBusCoding AddCoding(string name, BusCoding.BusCodingDataType sourceDataType, uint bitLength, string description)
        {
            var coding = new BusCoding(name, sourceDataType, bitLength, description);
            this.codings.Add(coding);
            return coding;
        }

        public object GetSignalSourceValue(BusCoding.BusCodingDataType dataType, uint bitLength)
        {
            if (!this.SignalValueValid)
            {
                return null;
            }

            var length = bitLength == 0 || bitLength > 64 ? 64u : bitLength;
            switch (dataType)
            {
                case BusCoding.BusCodingDataType.UInt64:
                    return Mask(this.raw, length);
                case BusCoding.BusCodingDataType.Int64:
                    return SignExtend(this.raw, length);
                case BusCoding.BusCodingDataType.Physical:
                    return this.IsSigned ? (double)SignExtend(this.raw, length) : (double)Mask(this.raw, length);
                default:
                    return this.IsSigned ? (object)SignExtend(this.raw, length) : Mask(this.raw, length);
            }
        }

        public object GetSignalConvertedValue(int codingIndex, out IBusCodingCompuInterval interval)
        {
            if (!this.SignalValueValid)
            {
                interval = null;
                return null;
            }

            return this.codings[codingIndex].Convert(this.raw, this.IsSigned, out interval);
        }

        /// <summary>Reads the raw value; false (value invalid) when a bit lies beyond the payload.</summary>
        internal bool Read(byte[] payload)
        {
            ulong value = 0;
            for (var k = 0; k < this.bits.Length; k++)
            {
                var position = this.bits[k];
                if ((position >> 3) >= payload.Length)
                {
                    this.Invalidate();
                    return false;
                }

                value |= (ulong)((payload[position >> 3] >> (position & 7)) & 1) << k;
            }

            this.raw = value;
            this.SignalValueValid = true;
            this.UpdateBit = true;
            return true;
        }

        internal void Invalidate()
        {
            this.SignalValueValid = false;
            this.UpdateBit = false;
        }

        internal static ulong Mask(ulong value, uint bitLength)
        {
            return bitLength >= 64 ? value : value & ((1UL << (int)bitLength) - 1);
        }

        internal static long SignExtend(ulong value, uint bitLength)
        {
            if (bitLength >= 64)
            {
                return (long)value;
            }

            var shift = 64 - (int)bitLength;
            return (long)(value << shift) >> shift;
        }

        /// <summary>
        /// Payload bit positions of a signal, least significant value bit first. The start bit is
        /// the LSB for little endian and the MSB for big endian, counted as <paramref name="counting"/> says.
        /// </summary>
        internal static int[] Layout(string name, uint startBit, byte length, bool littleEndian, BitCountingType counting)
        {
            if (length == 0 || length > 64)
            {
                throw new BusLPDUException(string.Format("Signal '{0}' has length {1}; 1..64 bits are allowed", name, length));
            }

            var bits = new int[length];
            if (counting == BitCountingType.Motorola && !littleEndian)
            {
                // Motorola counting runs MSB to LSB through the bytes: the bits are start .. start+length-1.
                for (var k = 0; k < length; k++)
                {
                    var n = (long)startBit + length - 1 - k;
                    bits[k] = checked((int)(n / 8 * 8 + 7 - n % 8));
                }

                return bits;
            }

            var position = counting == BitCountingType.Motorola ? (long)startBit / 8 * 8 + 7 - startBit % 8 : startBit;
            if (littleEndian)
            {
                for (var k = 0; k < length; k++)
                {
                    bits[k] = checked((int)(position + k));
                }

                return bits;
            }

            // Big endian from the MSB: down inside a byte, then on to bit 7 of the next byte.
            for (var k = length - 1; k >= 0; k--)
            {
                bits[k] = checked((int)position);
                position = position % 8 == 0 ? position + 15 : position - 1;
            }

            return bits;
        }

        /// <summary>Big endian from the LSB: up inside a byte, then on to bit 0 of the byte before.</summary>
        internal static int[] LayoutFromLsb(string name, uint startBit, byte length)
        {
            if (length == 0 || length > 64)
            {
                throw new BusLPDUException(string.Format("Signal '{0}' has length {1}; 1..64 bits are allowed", name, length));
            }

            var bits = new int[length];
            long position = startBit;
            for (var k = 0; k < length; k++)
            {
                if (position < 0)
                {
                    throw new BusLPDUException(string.Format("Signal '{0}' runs before the first byte", name));
                }

                bits[k] = checked((int)position);
                position = position % 8 == 7 ? position - 15 : position + 1;
            }

            return bits;
        }
    }
}
