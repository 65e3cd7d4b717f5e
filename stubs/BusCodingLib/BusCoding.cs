// Stands in for the signal coding library's codings (torneTec.BusCodingLib.IBusCoding, BusCoding, BusCodingInterval, IBusCodingCompuInterval).
using System;
using System.Collections.Generic;

namespace torneTec.BusCodingLib
{
    /// <summary>A coding of a signal: intervals of raw values, each converting to a value.</summary>
    public interface IBusCoding
    {
        /// <summary>Every raw value converts to raw * factor + offset.</summary>
        void AddFactorOffset(double factor, double offset, string unit);

        /// <summary>The raw value <paramref name="value"/> converts to <paramref name="text"/>.</summary>
        void AddText(long value, string text, string unit);

        void AddText(long value, string text);

        /// <summary>Raw values between the limits convert to raw * factor + offset.</summary>
        void AddLinearCompuInterval(double lowerLimit, BusCodingInterval.BusCodingIntervalType lowerType,
            double upperLimit, BusCodingInterval.BusCodingIntervalType upperType,
            double factor, double offset, BusCoding.BusCodingDataType convertedDataType, string unit);
    }

    /// <summary>One interval of a coding as seen by the caller of a conversion.</summary>
    public interface IBusCodingCompuInterval
    {
        string ConvertedUnit { get; }

        BusCoding.BusCodingDataType ConvertedDataType { get; }
    }

    public class BusCoding : IBusCoding
    {
        /// <summary>
        /// Type of a raw or converted value. As source type of a coding, NONE takes the signal's
        /// own signedness, UInt64 and Int64 read the raw bits unsigned or two's complement.
        /// </summary>
        public enum BusCodingDataType
        {
            NONE,
            UInt64,
            Int64,
            Physical,
            Text
        }

        private readonly List<BusCodingInterval> intervals = new List<BusCodingInterval>();

        internal BusCoding(string name, BusCodingDataType sourceDataType, uint bitLength, string description)
        {
            this.Name = name;
            this.SourceDataType = sourceDataType;
            this.BitLength = bitLength;
        }

        internal string Name { get; private set; }

        internal BusCodingDataType SourceDataType { get; private set; }

        internal uint BitLength { get; private set; }

        public void AddFactorOffset(double factor, double offset, string unit)
        {
            this.intervals.Add(new BusCodingInterval(double.NegativeInfinity, BusCodingInterval.BusCodingIntervalType.Closed,
                double.PositiveInfinity, BusCodingInterval.BusCodingIntervalType.Closed, factor, offset, BusCodingDataType.Physical, unit, null));
        }

        public void AddText(long value, string text, string unit)
        {
            this.intervals.Add(new BusCodingInterval(value, BusCodingInterval.BusCodingIntervalType.Closed,
                value, BusCodingInterval.BusCodingIntervalType.Closed, 0, 0, BusCodingDataType.Text, unit, text));
        }

        public void AddText(long value, string text)
        {
            this.AddText(value, text, string.Empty);
        }

        public void AddLinearCompuInterval(double lowerLimit, BusCodingInterval.BusCodingIntervalType lowerType,
            double upperLimit, BusCodingInterval.BusCodingIntervalType upperType,
            double factor, double offset, BusCodingDataType convertedDataType, string unit)
        {
            if (lowerLimit > upperLimit)
            {
                throw new BusLPDUException(string.Format("Interval {0}..{1} of coding '{2}' is empty", lowerLimit, upperLimit, this.Name));
            }

            this.intervals.Add(new BusCodingInterval(lowerLimit, lowerType, upperLimit, upperType, factor, offset, convertedDataType, unit, null));
        }

        /// <summary>
        /// Converts a raw value by the first interval containing it; null and no interval when none does.
        /// </summary>
        internal object Convert(ulong raw, bool signalSigned, out IBusCodingCompuInterval interval)
        {
            var signed = this.SourceDataType == BusCodingDataType.Int64
                || (this.SourceDataType != BusCodingDataType.UInt64 && signalSigned);
            var bits = this.BitLength == 0 || this.BitLength > 64 ? 64u : this.BitLength;
            var x = signed ? (double)BusSignal.SignExtend(raw, bits) : (double)BusSignal.Mask(raw, bits);

            foreach (var candidate in this.intervals)
            {
                if (candidate.Contains(x))
                {
                    interval = candidate;
                    return candidate.Convert(x);
                }
            }

            interval = null;
            return null;
        }
    }

    public class BusCodingInterval : IBusCodingCompuInterval
    {
        /// <summary>Whether a limit belongs to the interval.</summary>
        public enum BusCodingIntervalType
        {
            Closed,
            Open
        }

        private readonly double lowerLimit;
        private readonly BusCodingIntervalType lowerType;
        private readonly double upperLimit;
        private readonly BusCodingIntervalType upperType;
        private readonly double factor;
        private readonly double offset;
        private readonly string text;

        internal BusCodingInterval(double lowerLimit, BusCodingIntervalType lowerType, double upperLimit, BusCodingIntervalType upperType,
            double factor, double offset, BusCoding.BusCodingDataType convertedDataType, string unit, string text)
        {
            this.lowerLimit = lowerLimit;
            this.lowerType = lowerType;
            this.upperLimit = upperLimit;
            this.upperType = upperType;
            this.factor = factor;
            this.offset = offset;
            this.ConvertedDataType = convertedDataType;
            this.ConvertedUnit = unit ?? string.Empty;
            this.text = text;
        }

        public string ConvertedUnit { get; private set; }

        public BusCoding.BusCodingDataType ConvertedDataType { get; private set; }

        internal bool Contains(double x)
        {
            var aboveLower = this.lowerType == BusCodingIntervalType.Closed ? x >= this.lowerLimit : x > this.lowerLimit;
            var belowUpper = this.upperType == BusCodingIntervalType.Closed ? x <= this.upperLimit : x < this.upperLimit;
            return aboveLower && belowUpper;
        }

        internal object Convert(double x)
        {
            if (this.ConvertedDataType == BusCoding.BusCodingDataType.Text)
            {
                return this.text;
            }

            return x * this.factor + this.offset;
        }
    }
}
