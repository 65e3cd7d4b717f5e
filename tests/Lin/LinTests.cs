/*
 * Checks LIN monitoring end to end through a started ControlSession, as rows of strings whose
 * positions follow the Columns array. Frame and Event build LINDatagram records whose timestamps
 * come from the shared time field. Each test sends them with Send and reads back Rows, Lines or
 * Column, which reflect the current view of the session's Kernel. Some tests expand lines, switch
 * views or sort before reading. The last test saves a stopped session to a file and loads it into
 * a fresh one, to compare every row as text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using Xunit;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;

namespace Tests.Lin
{
    /// <summary>
    /// The LIN jobs that do not share their path with CAN: the LIN columns and frame kinds, signals
    /// through the LIN decoder (compu scales, factor, value names), controller event frames with
    /// their colour and without identifier columns, the LIN views, and the LIN fields in log files.
    /// </summary>
    public class LinTests
    {
        /// <summary>
        /// Column layout of every session in this class: row cell i holds the text of Columns[i],
        /// so Col maps a property to its cell index and reordering this array moves every asserted
        /// cell.
        /// </summary>
        private static readonly Property[] Columns =
        {
            Property.Id, Property.Identifier, Property.Name, Property.Type, Property.DataLengthCode, Property.RawBytes,
            Property.Checksum, Property.ChecksumMode, Property.FrameStatus, Property.EventID, Property.EventSubID, Property.IconName
        };

        /// <summary>
        /// Shared by Frame and Event: each record adds 0.01 before it is stamped, so timestamps
        /// rise in the order the records are built. xUnit makes a new instance per test, so each
        /// test starts again from zero.
        /// </summary>
        private double time;

        /// <summary>A LIN monitor window (BusType.D2XX, the LIN bus) with samples/lin/config.xml, started.</summary>
        private static ControlSession Start()
        {
            // Reads no file here, yet the rows assert names such as DoorStatus, so the
            // configuration built for the D2XX bus is what supplies the LIN frame and signal
            // definitions.
            var s = new ControlSession(ControlSession.Configuration(BusType.D2XX, 100), new ControlSession.Defaults(Columns));
            s.Controller.Start();
            return s;
        }

        /// <summary>A data frame with the enhanced checksum of its protected identifier and bytes.</summary>
        private LINDatagram Frame(byte id, params byte[] data)
        {
            // Protected identifier as the LIN standard defines it, with parity bit 6 =
            // ID0^ID1^ID2^ID4 and bit 7 = NOT(ID1^ID3^ID4^ID5). For 0x10, bit 6 is 0^0^0^1 = 1 and
            // bit 7 is NOT(0^0^1^0) = 0, so pid = 0x50.
            int pid = id | (((id ^ id >> 1 ^ id >> 2 ^ id >> 4) & 1) << 6) | ((~(id >> 1 ^ id >> 3 ^ id >> 4 ^ id >> 5) & 1) << 7);
            // Enhanced checksum: the protected identifier plus each byte, where a sum over 255 has
            // 255 taken off (200 + 100 gives 45). For 0x10 with 00 14 64 00 the sum is 0x50, 0x50,
            // 0x64, 0xC8, 0xC8.
            int sum = data.Aggregate(pid, (s, b) => s + b > 255 ? s + b - 255 : s + b);
            time += 0.01;
            // The checksum stored is the inverted sum, so ~0xC8 gives 0x37, which is the "55"
            // asserted for the DoorStatus row. Identifier 0x3C is marked TX and all others RX,
            // which shows up in the Identifier column as "0x03c TX 0".
            return new LINDatagram
            {
                id = id,
                direction = id == 0x3C ? Direction.TX : Direction.RX,
                dataLengthCode = (byte)data.Length,
                onlineTimestamp = time,
                applicationTimestamp = time,
                rawBytes = data,
                checksum = (byte)~sum,
                checksumMode = (ChecksumMode)1,
                frameType = LINFrameType.Data
            };
        }

        /// <summary>An event record of the LIN controller: no identifier, no bytes.</summary>
        private LINDatagram Event(EventID eventID)
        {
            time += 0.01;
            // Event records leave id, dataLengthCode and checksum at their defaults, and the tests
            // expect the Id and Identifier cells of these records to be empty.
            return new LINDatagram
            {
                direction = Direction.RX,
                onlineTimestamp = time,
                applicationTimestamp = time,
                rawBytes = new byte[0],
                eventID = eventID,
                frameType = LINFrameType.Event
            };
        }

        private static int Col(Property p)
        {
            // Returns -1 for a property not in Columns, so indexing a row with it would throw.
            return Array.IndexOf(Columns, p);
        }

        [Fact]
        public void LinFramesShowTheirLinColumns()
        {
            using (var s = Start())
            {
                // Checksum 55 in the first row comes from Frame's arithmetic on these bytes.
                var door = Frame(0x10, 0x00, 0x14, 0x64, 0x00);
                var noResponse = Frame(0x11);
                // A frame with no bytes and no response. Its checksum is zeroed so the Checksum
                // cell reads "0".
                noResponse.frameStatus = FrameStatus.NoResponse;
                noResponse.checksum = 0;
                s.Send(door, noResponse, Frame(0x20, 0x5A, 0x00), Frame(0x3C, 0x7F, 0x06, 0xB2, 0x00, 0xFF, 0x7F, 0xFF, 0xFF));

                var rows = s.Rows();
                Assert.Equal(new[] { "0x010", "0x010 RX 0", "DoorStatus", "Unconditional", "4", "00 14 64 00", "55", "1", "ValidChecksum", "None", "0" },
                    rows[0].Take(11).ToArray());
                Assert.Equal(new[] { "LightSensor", "Sporadic", "0", "", "0", "NoResponse" },
                    new[] { Col(Property.Name), Col(Property.Type), Col(Property.DataLengthCode), Col(Property.RawBytes), Col(Property.Checksum), Col(Property.FrameStatus) }.Select(i => rows[1][i]).ToArray());
                // The 0x20 frame gets placeholder name and type text rather than a definition.
                Assert.Equal(new[] { "---", "NONE" }, new[] { rows[2][Col(Property.Name)], rows[2][Col(Property.Type)] });
                Assert.Equal(new[] { "MasterRequest", "Diagnostic", "0x03c TX 0" }, new[] { rows[3][Col(Property.Name)], rows[3][Col(Property.Type)], rows[3][Col(Property.Identifier)] });
            }
        }

        [Fact]
        public void LinSignalsTakeCompuScalesFactorAndValueNames()
        {
            using (var s = Start())
            {
                var door = Frame(0x10, 0x00, 0x58, 0x6C, 0x00);
                s.Send(door, Frame(0x10, 0x01, 0x58, 0xFF, 0x00), Frame(0x11, 0xB9, 0x07), Frame(0x20, 0x5A, 0x00), Frame(0x11));
                // Only the 0x20 frame has no signals to expand. The empty 0x11 frame at index 4 is
                // still expandable.
                Assert.Equal(new[] { true, true, true, false, true }, s.Lines().Select(l => l.IsExpandable).ToArray());

                // Expanding inserts signal rows below a line and shifts every later index. Going
                // from the last line to the first keeps the indices 4, 2, 1 and 0 pointing at the
                // lines checked above.
                s.Kernel.Expand(4);
                s.Kernel.Expand(2);
                s.Kernel.Expand(1);
                s.Kernel.Expand(0);
                var rows = s.Rows();
                // Signal rows reuse the frame columns: RawBytes holds the decoded value text and
                // DataLengthCode holds the signal length in bits (1, 8 and 16 here).
                Func<int, string[]> signal = i => new[] { rows[i][Col(Property.Name)], rows[i][Col(Property.RawBytes)], rows[i][Col(Property.DataLengthCode)] };
                Assert.Equal(new[] { "DoorOpen", "0 , Closed", "1" }, signal(1));
                Assert.Equal(new[] { "WindowPosition", "44 %", "8" }, signal(2));
                Assert.Equal(new[] { "InsideTemp", "14 degC, ---", "8" }, signal(3));
                Assert.Equal(new[] { "DoorOpen", "1 , Open", "1" }, signal(5));
                Assert.Equal(new[] { "InsideTemp", "---, SensorError", "8" }, signal(7));
                // B9 07 read low byte first is 0x07B9 = 1977, and the expected 3954 is twice that.
                Assert.Equal(new[] { "Brightness", "3954 lx", "16" }, signal(9));
                // Row 12 belongs to the 0x11 frame sent with no bytes, whose signal has no value
                // to decode.
                Assert.Equal(new[] { "Brightness", "---", "16" }, signal(12));
                Assert.All(new[] { 1, 2, 3, 9 }, i => Assert.StartsWith("SIG.D2XX.", rows[i][Col(Property.IconName)]));
            }
        }

        [Fact]
        public void EventFramesHideTheIdentifierColumnsAndShowTheirColour()
        {
            using (var s = Start())
            {
                s.Send(Frame(0x10, 0x00, 0x14, 0x64, 0x00), Event(EventID.SlaveNotPresent), Event(EventID.Go2Sleep),
                    Event(EventID.SleepMode), Event(EventID.NullLength));

                var lines = s.Lines();
                var rows = s.Rows();
                Assert.Equal(new[] { "0x010", "0x010 RX 0" }, rows[0].Take(2).ToArray());
                // Every event row has empty Id and Identifier cells and "---" as its name.
                Assert.All(rows.Skip(1), r => Assert.Equal(new[] { "", "", "---" }, r.Take(3).ToArray()));
                Assert.Equal(new[] { "ValidChecksum", "SlaveNotPresent", "Go2Sleep", "SleepMode", "NullLength" },
                    rows.Select(r => r[Col(Property.EventID)] == "None" ? r[Col(Property.FrameStatus)] : r[Col(Property.EventID)]).ToArray());
                // Colours pair with the five records as sent: the data frame, then
                // SlaveNotPresent, Go2Sleep, SleepMode and NullLength.
                Assert.Equal(new[] { Color.Blue, Color.Blue, Color.Red, Color.Red, Color.Blue }, lines.Select(l => l.Color).ToArray());
                Assert.All(lines.Skip(1), l => Assert.False(l.IsExpandable));
            }
        }

        [Fact]
        public void LinViewsGroupEventFramesUnderOneIdentifierAndSortByLinColumns()
        {
            using (var s = Start())
            {
                s.Send(Frame(0x11, 0x01, 0x00), Event(EventID.SlaveNotPresent), Frame(0x10, 0, 1, 2, 0), Event(EventID.Go2Sleep),
                    Frame(0x11, 0x02, 0x00));

                s.ChooseView("latestViewMenuItem");
                // The latest view keeps one row per identifier, and the two events share one row
                // showing the newer Go2Sleep. Ordering non-None values first makes the check
                // independent of row order.
                Assert.Equal(new[] { "Go2Sleep", "None", "None" }, s.Column(Property.EventID).OrderBy(e => e == "None").ToArray());
                // Of the two 0x011 frames, only the later bytes remain in the latest view.
                Assert.Equal(new[] { "02 00" }, s.Rows().Where(r => r[0] == "0x011").Select(r => r[Col(Property.RawBytes)]).ToArray());

                s.ChooseView("hierchByIdViewItem");
                // In the hierarchical view both event records are grouped under identifier 0x000.
                Assert.Equal(new[] { "0x000 RX 0", "0x010 RX 0", "0x011 RX 0" }, s.Column(Property.Identifier).ToArray());
                var groups = (LINHierarchicalByIDView<LINDatagramDecoder>)s.Kernel;
                groups.SortBy((int)Property.Identifier, SortOrder.Ascending);
                Assert.Equal("0x000 RX 0", s.Column(Property.Identifier)[0]);
                groups.SortBy((int)Property.Identifier, SortOrder.Descending);
                Assert.Equal(SortOrder.Descending, s.Kernel.QuerySortOrder((int)Property.Identifier));
                groups.SortBy((int)Property.Identifier, SortOrder.Ascending);
                // Group 0 is the event group only because an ascending sort was applied just
                // before. Its children follow in arrival order.
                s.Kernel.Expand(0);
                Assert.Equal(new[] { "SlaveNotPresent", "Go2Sleep" }, s.Column(Property.EventID).Skip(1).Take(2).ToArray());

                s.ChooseView("freeViewMenuItem");
                // ClickHeader returns the new sort state, which cycles from Ascending to
                // Descending to None.
                Assert.Equal(SortOrder.Ascending, s.ClickHeader(Property.EventID));
                Assert.Equal(new[] { "None", "None", "None", "Go2Sleep", "SlaveNotPresent" }, s.Column(Property.EventID).ToArray());
                Assert.Equal(SortOrder.Descending, s.ClickHeader(Property.EventID));
                Assert.Equal(new[] { "SlaveNotPresent", "Go2Sleep", "None", "None", "None" }, s.Column(Property.EventID).ToArray());
                Assert.Equal(SortOrder.None, s.ClickHeader(Property.EventID));
                // With no sort, the free view is back in arrival order: the two empty Id cells are
                // the events.
                Assert.Equal(new[] { "0x011", "", "0x010", "", "0x011" }, s.Column(Property.Id).ToArray());
            }
        }

        [Theory]
        [InlineData(".csv")]
        [InlineData(".asc")]
        public void SavedLinFramesLoadBackWithTheirLinFields(string extension)
        {
            // A unique temp name per run and extension, deleted in the finally block whether the
            // asserts pass or not.
            string file = Path.Combine(Path.GetTempPath(), "lin-" + Guid.NewGuid().ToString("N") + extension);
            System.Collections.Generic.List<string[]> saved;
            try
            {
                using (var s = Start())
                {
                    var checksumError = Frame(0x10, 0x00, 0x30, 0x68, 0x00);
                    checksumError.frameStatus = FrameStatus.ChecksumError;
                    // Flipping bits makes the stored checksum disagree with the bytes, to go with
                    // the ChecksumError status.
                    checksumError.checksum ^= 0x5A;
                    var sleep = Event(EventID.Go2Sleep);
                    sleep.eventSubID = (EventIDDetail)3;
                    s.Send(Frame(0x11, 0xB9, 0x07), checksumError, sleep, Frame(0x3C, 0x7F, 0x06, 0xB2, 0x00, 0xFF, 0x7F, 0xFF, 0xFF));
                    // Stopping before reading and saving keeps the rows from changing between the
                    // snapshot and the file.
                    s.Controller.Stop();
                    saved = s.Rows();
                    s.Control.SaveData(file);
                }
                using (var s = Start())
                {
                    // The new session is stopped first, so LoadData fills a view that no live
                    // frames change.
                    s.Controller.Stop();
                    s.Control.LoadData(file, 0);
                    // Rows are joined with '|' so that any differing cell shows in the failure
                    // message as one line per row.
                    Assert.Equal(saved.Select(r => string.Join("|", r)), s.Rows().Select(r => string.Join("|", r)));
                }
                Assert.Equal(new[] { "ChecksumError", "3", "Go2Sleep" },
                    new[] { saved[0][Col(Property.FrameStatus)], saved[1][Col(Property.EventSubID)], saved[1][Col(Property.EventID)] });
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
