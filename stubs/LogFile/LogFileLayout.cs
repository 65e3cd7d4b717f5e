// Stands in for the host's log file library: turns log file lines (frames of the file's bus, monitoring events)
// into text fields and back; the field order of each record is listed in stubs/LogFile/README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using ErrorEnum = torneTec.BusNavigator.Internal.LogFileCookie.LogFileCookieErrorEnum;

namespace torneTec.BusNavigator.Internal
{
    /// <summary>A line that cannot be written or read, with the cookie error it stands for.</summary>
    internal class LogFileLayoutException : Exception
    {
        public LogFileLayoutException(ErrorEnum error, string message) : base(message)
        {
            Error = error;
        }

        public ErrorEnum Error { get; private set; }
    }

    internal static class LogFileLayout
    {
        public const string Bus = "bus";
        public const string Section = "section";
        public const string Event = "event";
        public const string Frame = "frame";

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private static readonly char[] Blanks = { ' ', '\t' };

        public static string BusName(LogFileBusType busType)
        {
            switch (busType)
            {
                case LogFileBusType.CAN: return "CAN";
                case LogFileBusType.LIN: return "LIN";
                case LogFileBusType.FLX: return "FLX";
                default: throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "unknown bus type " + busType);
            }
        }

        public static LogFileBusType ParseBusName(string name)
        {
            switch (name)
            {
                case "CAN": return LogFileBusType.CAN;
                case "LIN": return LogFileBusType.LIN;
                case "FLX": return LogFileBusType.FLX;
                default: throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "unknown bus type '" + name + "'");
            }
        }

        /// <summary>The fields of an event or frame line; a frame must be a datagram of the file's bus.</summary>
        public static List<string> Fields(IGenericLogFileLineContainer line, LogFileBusType busType)
        {
            var f = new List<string>();
            if (line.ContainsEventData)
            {
                var e = line.EventContainer;
                f.Add(Event);
                f.Add(Double(e.OnlineTimestamp));
                f.Add(e.EventType.ToString());
                f.Add(e.OnlineDateTime.ToString("o", Invariant));
                return f;
            }
            var datagram = line.AsDatagram();
            f.Add(Frame);
            if (busType == LogFileBusType.CAN && datagram is CANDatagram)
            {
                var d = (CANDatagram)datagram;
                f.AddRange(new[] { Double(d.onlineTimestamp), Double(d.applicationTimestamp), Double(d.deltatime),
                    Number(d.id), Enum(d.idFormat), Enum(d.direction), Enum(d.busStatus), Number(d.controllerID),
                    Enum(d.frameType), Number(d.dataLengthCode) });
                AddBytes(f, d.rawBytes);
            }
            else if (busType == LogFileBusType.LIN && datagram is LINDatagram)
            {
                var d = (LINDatagram)datagram;
                f.AddRange(new[] { Double(d.onlineTimestamp), Double(d.applicationTimestamp), Double(d.deltatime),
                    Number(d.id), Number(d.controllerID), Enum(d.direction), Enum(d.frameType), Enum(d.frameStatus),
                    Enum(d.eventID), Enum(d.eventSubID), Number(d.checksum), Enum(d.checksumMode), Number(d.dataLengthCode) });
                AddBytes(f, d.rawBytes);
            }
            else if (busType == LogFileBusType.FLX && datagram is FLXDatagram)
            {
                var d = (FLXDatagram)datagram;
                f.AddRange(new[] { Double(d.onlineTimestamp), Double(d.applicationTimestamp), Double(d.deltatime),
                    Number(d.id), Number(d.clusterID), Enum(d.channel), Number(d.cycleCount), Enum(d.direction),
                    Bool(d.payloadPreambleBit), Bool(d.nullFrameBit), Bool(d.syncBit), Bool(d.startUpBit),
                    Number(d.crcHeader), Bool(d.messageStatusSupported), Enum(d.messageStatus), Number(d.dataLengthCode) });
                AddBytes(f, d.rawBytes);
            }
            else
            {
                throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA,
                    "a " + (datagram == null ? "null" : datagram.GetType().Name) + " line does not belong to a " + BusName(busType) + " log file");
            }
            return f;
        }

        /// <summary>Reads an event or frame record (its first field is "event" or "frame").</summary>
        public static IGenericLogFileLineContainer Parse(string[] fields, LogFileBusType busType)
        {
            var r = new FieldReader(fields);
            if (r.Next() == Event)
            {
                double onlineTimestamp = r.Double();
                var eventType = r.Enum<MonitoringEventType>();
                DateTime onlineDateTime;
                if (!DateTime.TryParseExact(r.Next(), "o", Invariant, DateTimeStyles.RoundtripKind, out onlineDateTime))
                    throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "unreadable event date");
                return new GenericLogFileLineContainer(new MonitoringEvent(eventType, onlineTimestamp, onlineDateTime), busType);
            }
            switch (busType)
            {
                case LogFileBusType.CAN:
                    {
                        var d = new CANDatagram();
                        d.onlineTimestamp = r.Double();
                        d.applicationTimestamp = r.Double();
                        d.deltatime = r.Double();
                        d.id = r.UInt();
                        d.idFormat = r.Enum<IdFormat>();
                        d.direction = r.Enum<Direction>();
                        d.busStatus = r.Enum<BusStatus>();
                        d.controllerID = r.Byte();
                        d.frameType = r.Enum<CANFrameType>();
                        d.dataLengthCode = r.Byte();
                        d.rawBytes = r.Bytes();
                        return new GenericLogFileLineContainer(d);
                    }
                case LogFileBusType.LIN:
                    {
                        var d = new LINDatagram();
                        d.onlineTimestamp = r.Double();
                        d.applicationTimestamp = r.Double();
                        d.deltatime = r.Double();
                        d.id = r.Byte();
                        d.controllerID = r.Byte();
                        d.direction = r.Enum<Direction>();
                        d.frameType = r.Enum<LINFrameType>();
                        d.frameStatus = r.Enum<FrameStatus>();
                        d.eventID = r.Enum<EventID>();
                        d.eventSubID = r.Enum<EventIDDetail>();
                        d.checksum = r.Byte();
                        d.checksumMode = r.Enum<ChecksumMode>();
                        d.dataLengthCode = r.Byte();
                        d.rawBytes = r.Bytes();
                        return new GenericLogFileLineContainer(d);
                    }
                default:
                    {
                        var d = new FLXDatagram();
                        d.onlineTimestamp = r.Double();
                        d.applicationTimestamp = r.Double();
                        d.deltatime = r.Double();
                        d.id = r.UShort();
                        d.clusterID = r.Byte();
                        d.channel = r.Enum<FLXChannel>();
                        d.cycleCount = r.Byte();
                        d.direction = r.Enum<Direction>();
                        d.payloadPreambleBit = r.Bool();
                        d.nullFrameBit = r.Bool();
                        d.syncBit = r.Bool();
                        d.startUpBit = r.Bool();
                        d.crcHeader = r.UShort();
                        d.messageStatusSupported = r.Bool();
                        d.messageStatus = r.Enum<FLXMessageStatus>();
                        d.dataLengthCode = r.Byte();
                        d.rawBytes = r.Bytes();
                        return new GenericLogFileLineContainer(d);
                    }
            }
        }

        /// <summary>Shortest text that parses back to the same double.</summary>
        private static string Double(double value)
        {
            string text = value.ToString("R", Invariant);
            double back;
            if (!double.TryParse(text, NumberStyles.Float, Invariant, out back) || !back.Equals(value))
                text = value.ToString("G17", Invariant);
            return text;
        }

        private static string Number(ulong value)
        {
            return value.ToString(Invariant);
        }

        private static string Bool(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>The member name, or the number for a value without a single name.</summary>
        private static string Enum(System.Enum value)
        {
            return System.Enum.IsDefined(value.GetType(), value) ? value.ToString() : System.Enum.Format(value.GetType(), value, "D");
        }

        /// <summary>Byte count ("-" for no array) and the bytes as one field of two-digit hex numbers.</summary>
        private static void AddBytes(List<string> f, byte[] bytes)
        {
            f.Add(bytes == null ? "-" : Number((ulong)bytes.Length));
            f.Add(bytes == null ? "" : string.Join(" ", bytes.Select(b => b.ToString("X2", Invariant))));
        }

        private class FieldReader
        {
            private readonly string[] fields;
            private int index;

            public FieldReader(string[] fields)
            {
                this.fields = fields;
            }

            public string Next()
            {
                if (index >= fields.Length)
                    throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "too few fields");
                return fields[index++];
            }

            public double Double()
            {
                return Parse(s => double.Parse(s, NumberStyles.Float, Invariant));
            }

            public uint UInt()
            {
                return Parse(s => uint.Parse(s, NumberStyles.None, Invariant));
            }

            public ushort UShort()
            {
                return Parse(s => ushort.Parse(s, NumberStyles.None, Invariant));
            }

            public byte Byte()
            {
                return Parse(s => byte.Parse(s, NumberStyles.None, Invariant));
            }

            public bool Bool()
            {
                return Parse(s => s == "1" ? true : s == "0" ? false : bool.Parse(s));
            }

            public T Enum<T>() where T : struct
            {
                return Parse(s => (T)System.Enum.Parse(typeof(T), s));
            }

            /// <summary>The byte count, then all remaining fields as the bytes; their number must equal the count.</summary>
            public byte[] Bytes()
            {
                string count = Next();
                var tokens = string.Join(" ", fields.Skip(index)).Split(Blanks, StringSplitOptions.RemoveEmptyEntries);
                index = fields.Length;
                if (count == "-" && tokens.Length == 0)
                    return null;
                int length;
                if (!int.TryParse(count, NumberStyles.None, Invariant, out length) || length != tokens.Length)
                    throw new LogFileLayoutException(ErrorEnum.INVALID_LENGTH_OF_DATA_FOR_DATAGRAM,
                        "data length " + count + " does not match the " + tokens.Length + " data bytes");
                return tokens.Select(t => Parse(s => byte.Parse(s, NumberStyles.AllowHexSpecifier, Invariant), t)).ToArray();
            }

            private T Parse<T>(Func<string, T> parse)
            {
                return Parse(parse, Next());
            }

            private static T Parse<T>(Func<string, T> parse, string text)
            {
                try
                {
                    return parse(text);
                }
                catch (Exception ex)
                {
                    if (ex is FormatException || ex is OverflowException || ex is ArgumentException)
                        throw new LogFileLayoutException(ErrorEnum.INCONSISTENT_DATA, "unreadable field '" + text + "'");
                    throw;
                }
            }
        }
    }
}
