// Stands in for the signal coding library's LPDU (torneTec.BusCodingLib.IBusLPDU, BusLPDU): a set of signals read together from one payload.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace torneTec.BusCodingLib
{
    /// <summary>A data unit: named signals laid out in one payload.</summary>
    public interface IBusLPDU
    {
        string LPDUName { get; }

        byte LPDUNumBytes { get; }

        /// <summary>A CAN signal with its byte layout; a mode-dependent signal is valid only under mode <paramref name="modeIndex"/> of the multiplexor.</summary>
        IBusSignal NewSignal(string name, string unit, uint startBit, byte bitLength, CANSignalType signalType,
            bool isMultiplexor, bool isModeDependent, long modeIndex);

        /// <summary>A signal with the start bit as LSB (little endian) or MSB (big endian) counted as <paramref name="bitCounting"/> says.</summary>
        IBusSignal NewSignal(string name, string unit, uint startBit, byte bitLength, bool isSigned, bool isLittleEndian,
            BitCountingType bitCounting);

        void AddSignal(IBusSignal signal);

        IList<IBusSignal> GetAllSignals();

        /// <summary>Reads every signal from the payload; signals beyond its end become invalid.</summary>
        void ReadFromPayload(byte[] payload);
    }

    public class BusLPDU : IBusLPDU
    {
        private readonly List<IBusSignal> signals = new List<IBusSignal>();

        private readonly int numBytes;

        public BusLPDU(string name)
            : this(name, -1)
        {
        }

        /// <summary>An LPDU of a fixed byte length (a negative length counts the bytes the signals span).</summary>
        internal BusLPDU(string name, int numBytes)
        {
            this.LPDUName = name;
            this.numBytes = numBytes;
        }

        public string LPDUName { get; private set; }

        public byte LPDUNumBytes
        {
            get
            {
                if (this.numBytes >= 0)
                {
                    return (byte)this.numBytes;
                }

                var count = 0;
                foreach (BusSignal signal in this.signals)
                {
                    count = System.Math.Max(count, signal.LastByte + 1);
                }

                return (byte)count;
            }
        }

        public IBusSignal NewSignal(string name, string unit, uint startBit, byte bitLength, CANSignalType signalType,
            bool isMultiplexor, bool isModeDependent, long modeIndex)
        {
            int[] bits;
            switch (signalType)
            {
                case CANSignalType.Intel_Standard:
                    bits = BusSignal.Layout(name, startBit, bitLength, true, BitCountingType.Intel);
                    break;
                case CANSignalType.Motorola_Forward_MSB:
                    bits = BusSignal.Layout(name, startBit, bitLength, false, BitCountingType.Intel);
                    break;
                case CANSignalType.Motorola_Forward_LSB:
                    bits = BusSignal.LayoutFromLsb(name, startBit, bitLength);
                    break;
                case CANSignalType.Motorola_Backward:
                    bits = BusSignal.Layout(name, startBit, bitLength, false, BitCountingType.Motorola);
                    break;
                default:
                    throw new BusLPDUException(string.Format("Signal '{0}' has the unknown layout {1}", name, signalType));
            }

            return new BusSignal(this, name, unit, bits, false, isMultiplexor, isModeDependent, modeIndex);
        }

        public IBusSignal NewSignal(string name, string unit, uint startBit, byte bitLength, bool isSigned, bool isLittleEndian,
            BitCountingType bitCounting)
        {
            var bits = BusSignal.Layout(name, startBit, bitLength, isLittleEndian, bitCounting);
            return new BusSignal(this, name, unit, bits, isSigned, false, false, 0);
        }

        public void AddSignal(IBusSignal signal)
        {
            var own = signal as BusSignal;
            if (own == null || own.Owner != this)
            {
                throw new BusLPDUException(string.Format("Signal '{0}' was not made by LPDU '{1}'", signal == null ? null : signal.Name, this.LPDUName));
            }

            if (this.signals.Contains(own))
            {
                throw new BusLPDUException(string.Format("Signal '{0}' is already in LPDU '{1}'", own.Name, this.LPDUName));
            }

            this.signals.Add(own);
        }

        public IList<IBusSignal> GetAllSignals()
        {
            return new ReadOnlyCollection<IBusSignal>(this.signals);
        }

        public void ReadFromPayload(byte[] payload)
        {
            if (payload == null)
            {
                throw new BusLPDUException(string.Format("No payload for LPDU '{0}'", this.LPDUName));
            }

            BusSignal multiplexor = null;
            foreach (BusSignal signal in this.signals)
            {
                if (!signal.IsModeDependent)
                {
                    signal.Read(payload);
                }

                if (multiplexor == null && signal.IsTheMultiplexor)
                {
                    multiplexor = signal;
                }
            }

            // Mode-dependent signals count only under the mode the multiplexor selects.
            foreach (BusSignal signal in this.signals)
            {
                if (signal.IsModeDependent)
                {
                    if (multiplexor != null && multiplexor.SignalValueValid && (long)multiplexor.Raw == signal.ModeIndex)
                    {
                        signal.Read(payload);
                    }
                    else
                    {
                        signal.Invalidate();
                    }
                }
            }
        }
    }
}
