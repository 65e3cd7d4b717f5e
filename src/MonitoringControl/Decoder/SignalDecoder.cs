/*
 * Turns one configured bus signal into a display Signal row. It formats the value text and a
 * matching data type text, then adds multiplexor and mode-dependent icon flags to the flags the
 * caller supplies.
 */
using torneTec.BusCodingLib;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using System.Linq;
using Signal = torneTec.BusNavigator.Monitoring.DataService.Data.Signal;

namespace torneTec.BusNavigator.MonitoringControl.Decoder
{
    public static class SignalDecoder
    {
        /// <summary>
        /// Placeholder shown for an invalid signal and for any value that comes back as null.
        /// </summary>
        private const string NO_VALUE = "---";

        private static Boolean ContainsWhiteSpace(this string s)
        {
            return s.Any(Char.IsWhiteSpace);
        }

        public static Signal Decode(IBusSignal signal, BusType busType, MessageType messageType, Direction direction, SignalIconFlags flags, DisplayColor color)
        {
            string value;
            string type;
            if (signal.SignalValueValid)
            {
                value = String.Empty;
                type = String.Empty;

                if (signal.NumCodings == 0) // Coding not defined in configuration
                {

                    // Without codings the raw source value is shown, and the type column always
                    // reads UInt64 whatever the signal's bit length.
                    value = Convert.ToString(signal.GetSignalSourceValue(BusCoding.BusCodingDataType.NONE, signal.BitLength) ?? NO_VALUE);
                    type = BusCoding.BusCodingDataType.UInt64.ToString();
                }
                else // Configured codings 
                {
                    // Each coding contributes its converted value followed by its unit, joined
                    // with commas, and units containing whitespace are quoted. For example, values
                    // 12 and 3 with units V and m s give 12 V, 3 "m s".
                    for (int i = 0; i < signal.NumCodings; i++)
                    {
                        IBusCodingCompuInterval decoding;
                        value += (i > 0 ? ", " : String.Empty) + Convert.ToString(signal.GetSignalConvertedValue(i, out decoding) ?? NO_VALUE);

                        // A coding that yields no interval adds only its value, with no unit and
                        // no type entry.
                        if (decoding != null)
                        {
                            value += " " + (decoding.ConvertedUnit.ContainsWhiteSpace() ? "\"" + decoding.ConvertedUnit + "\"" : decoding.ConvertedUnit);
                            type += (i > 0 ? ", " : String.Empty) + decoding.ConvertedDataType.ToString();
                        }

                    }
                }
            }
            else // Signal raw value is invalid
            {
                value = NO_VALUE;
                type = BusCoding.BusCodingDataType.NONE.ToString();
            }


            SignalIconFlags enabledFlags = flags;
            enabledFlags |= (signal.IsTheMultiplexor ? SignalIconFlags.Multiplexor : 0);
            enabledFlags |= (signal.IsModeDependent ? SignalIconFlags.ModeDependent : 0);

            SignalIconParams iconParams = new SignalIconParams(  busType, messageType, direction, enabledFlags);
            // The unit argument stays empty because units are already embedded in the value text.
            return new Signal(signal.Name, value, String.Empty/*unit name*/, type, signal.UpdateBit, (byte)signal.BitLength, String.Empty, direction, iconParams, color);
        }

    }
}
