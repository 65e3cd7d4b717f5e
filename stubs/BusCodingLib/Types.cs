// Stands in for the signal coding library's (torneTec.BusCodingLib) layout enums and its exception.
using System;

namespace torneTec.BusCodingLib
{
    /// <summary>
    /// How a start bit counts bits inside a byte: Intel counts from the least significant bit
    /// (bit n is byte n/8, bit n%8), Motorola from the most significant (bit n is byte n/8, bit 7-n%8).
    /// </summary>
    public enum BitCountingType
    {
        Intel,
        Motorola
    }

    /// <summary>
    /// Byte layout of a CAN signal. Intel_Standard: little endian, start bit = LSB.
    /// Motorola_Forward_MSB / _LSB: big endian, start bit = MSB / LSB, Intel bit counting.
    /// Motorola_Backward: big endian, start bit = MSB, Motorola bit counting (the bits then run
    /// start .. start+length-1).
    /// </summary>
    public enum CANSignalType
    {
        Intel_Standard,
        Motorola_Forward_MSB,
        Motorola_Forward_LSB,
        Motorola_Backward
    }

    /// <summary>Thrown when a layout or coding cannot be built or a payload cannot be read.</summary>
    public class BusLPDUException : Exception
    {
        public BusLPDUException(string message)
            : base(message)
        {
        }
    }
}
