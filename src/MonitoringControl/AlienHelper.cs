/*
 * Translates between the enum and error-code vocabularies of separate layers: log-file cookie
 * errors become numeric save or load error codes, and bus kinds and directions are mapped between
 * the automation, monitoring data-service and log-file enums. All members are static and keep no
 * state. Most conversions are overloads of the extension method Convert, chosen by the receiver's
 * static type. Most of the explicit bus and direction mappings throw IndexOutOfRangeException on
 * an unlisted value, whereas the generic name-based Convert quietly returns the target's default.
 */
using LogFileCookieErrorEnum = torneTec.BusNavigator.Internal.LogFileCookie.LogFileCookieErrorEnum;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using System;
using FLXDatagram = torneTec.BusNavigator.Monitoring.DataService.Data.FLXDatagram;
using LogFileBusType = torneTec.BusNavigator.BusNavigatorCommonTypes.LogFileBusType;
using DotNetBusType = torneTec.BusNavigator.Monitoring.DataService.BusType;

namespace torneTec.BusNavigator.MonitoringControl
{
    public static class AlienHelper
    {
        /// <summary>
        /// Maps a save failure to a numeric error code: NO_ERROR yields 0, and two errors get their
        /// own codes. INCOMPATIBLE_PDU_AND_SIGNAL_VERSION shares the fallback code 1017 with every
        /// unlisted value, so any non-zero result means the save failed.
        /// </summary>
        public static int GetSaveErrorCode(LogFileCookieErrorEnum lastError)
        {
            var errorCode = 0;
            switch (lastError)
            {
                case LogFileCookieErrorEnum.PROBLEMS_DURING_SAVE_FILE:
                    errorCode = 1108;
                    break;
                case LogFileCookieErrorEnum.INCONSISTENT_DATA:
                    errorCode = 2013;
                    break;
                case LogFileCookieErrorEnum.NO_ERROR:
                    break;
                case LogFileCookieErrorEnum.INCOMPATIBLE_PDU_AND_SIGNAL_VERSION:
                default:
                    errorCode = 1017;
                    break;
            }
            return errorCode;
        }

        /// <summary>
        /// Load-side counterpart of GetSaveErrorCode with a different code set. INCONSISTENT_DATA
        /// gives 2013 in both methods, but the fallback here is 1018, reached by both
        /// incompatible-version errors and by any unlisted value. NO_ERROR again yields 0.
        /// </summary>
        public static int GetLoadErrorCode(LogFileCookieErrorEnum lastError)
        {
            var errorCode = 0;
            switch (lastError)
            {
                case LogFileCookieErrorEnum.FILE_NOT_FOUND:
                    errorCode = 1106;
                    break;
                case LogFileCookieErrorEnum.INCONSISTENT_DATA:
                    errorCode = 2013;
                    break;
                case LogFileCookieErrorEnum.INVALID_LENGTH_OF_DATA_FOR_DATAGRAM:
                    errorCode = 2011;
                    break;
                case LogFileCookieErrorEnum.INVALID_SIGNAL_VALUE:
                    errorCode = 2012;
                    break;
                case LogFileCookieErrorEnum.NO_ERROR:
                    break;
                case LogFileCookieErrorEnum.INCOMPATIBLE_PDU_VERSION:
                case LogFileCookieErrorEnum.INCOMPATIBLE_PDU_AND_SIGNAL_VERSION:
                default:
                    errorCode = 1018;
                    break;
            }
            return errorCode;
        }

        /// <summary>
        /// Maps an enum value to the member of another enum with the same name, ignoring numeric
        /// values: a value named CAN in A becomes B.CAN even if the two members have different
        /// underlying numbers. The match is a case-sensitive ordinal string comparison. A and B
        /// must both be enum types, otherwise the Enum calls throw ArgumentException.
        /// </summary>
        public static B Convert<A, B>(this A a)
        {
            foreach (var name in Enum.GetNames(typeof(B)))
            {
                // Enum.GetName returns null for a value that has no named member, so no name
                // matches and the loop runs to its end.
                if (name.Equals(Enum.GetName(typeof(A), a)))
                {
                    // Parsing cannot fail here because the name was taken from B's own member
                    // list.
                    return (B) Enum.Parse(typeof(B), name);
                }
            }
            // With no matching name the result is default(B), the zero value of B, so a missing
            // mapping is silent rather than an error.
            return default(B);
        }

        /// <summary>
        /// Unknown automation bus kinds become None instead of throwing, unlike the conversions
        /// below.
        /// </summary>
        public static DotNetBusType Convert(this torneTec.BusNavigator.Automation.BusType alienType)
        {
            switch (alienType)
            {
                case Automation.BusType.LIN:
                    // The automation LIN kind corresponds to D2XX on the data-service side; the
                    // DotNetBusType overload of Convert maps D2XX back to LogFileBusType.LIN.
                    return DotNetBusType.D2XX;
                case Automation.BusType.CAN:
                    return DotNetBusType.CAN;
                case Automation.BusType.FLEXRAY:
                    return DotNetBusType.FlexRay;
                default:
                    return DotNetBusType.None;
            }
        }

        /// <summary>
        /// Only LIN, CAN and FLX have a log-file bus kind; None or any other value throws.
        /// </summary>
        public static LogFileBusType Convert(this DotNetBusType alienType)
        {
            switch (alienType)
            {
                case DotNetBusType.D2XX:
                    return LogFileBusType.LIN;

                case DotNetBusType.CAN:
                    return LogFileBusType.CAN;

                case DotNetBusType.FlexRay:
                    return LogFileBusType.FLX;

                default:
                    throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// One-to-one mapping of the four automation directions onto the data-service Direction.
        /// The overload below is its exact inverse, so converting there and back returns the
        /// original value.
        /// </summary>
        public static Direction Convert(this torneTec.BusNavigator.Automation.Direction direction)
        {
            switch (direction)
            {
                case global::torneTec.BusNavigator.Automation.Direction.NotInit:
                    return Direction.NotInit;
                case global::torneTec.BusNavigator.Automation.Direction.RX:
                    return Direction.RX;
                case global::torneTec.BusNavigator.Automation.Direction.TX:
                    return Direction.TX;
                case global::torneTec.BusNavigator.Automation.Direction.TX_TRIGGER:
                    return Direction.TX_TRIGGER;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        public static torneTec.BusNavigator.Automation.Direction Convert(this Direction direction)
        {
            switch (direction)
            {
                case Direction.NotInit:
                    return global::torneTec.BusNavigator.Automation.Direction.NotInit;
                case Direction.RX:
                    return global::torneTec.BusNavigator.Automation.Direction.RX;
                case Direction.TX:
                    return global::torneTec.BusNavigator.Automation.Direction.TX;
                case Direction.TX_TRIGGER:
                    return global::torneTec.BusNavigator.Automation.Direction.TX_TRIGGER;
                default:
                    throw new IndexOutOfRangeException();
            }
        }
        /// <summary>
        /// Picks the log-file bus kind from the type argument alone, with no instance needed. Only
        /// exact type equality counts, so any type other than the three datagram types reaches the
        /// throw.
        /// </summary>
        public static LogFileBusType GetLogFileBustype<T>()
        {
            Type type = typeof(T);
            if (type.Equals(typeof(CANDatagram)))
            {
                return LogFileBusType.CAN;
            }
            if (type.Equals(typeof(LINDatagram)))
            {
                return LogFileBusType.LIN;
            }
            if (type.Equals(typeof(FLXDatagram)))
            {
                return LogFileBusType.FLX;
            }
            throw new IndexOutOfRangeException();
        }
    }
}
