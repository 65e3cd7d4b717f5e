/*
 * Checks that saving writes a buffer's frames and monitoring events to a log file, and that
 * LogFileLoader, LoadData and CommonKernelBuilder.LoadLogFile read them back unchanged. ReadBack
 * parses a file with the project's loader and returns one section's frames while the loader fills
 * the given event list. RoundTrip pushes six datagrams through a four-slot StaticBuffer, saves
 * them with their events, loads them into a second buffer, and compares every public field with
 * AssertSameFields. Other tests cover a frozen buffer, choosing a section, merging with an empty
 * side, and a path that cannot be written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Loader;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using Xunit;

namespace Tests.Can
{
    [Collection("Can")]
    public class CanSaveTests
    {
        /// <summary>
        /// The events' start time is fixed, so the loaded OnlineStart can be compared exactly.
        /// </summary>
        private static readonly DateTime OnlineStart = new DateTime(2026, 12, 14, 8, 0, 0);

        /// <summary>The frames and events of a file's section, read through the project's loader.</summary>
        private static List<CANDatagram> ReadBack(string file, IList<IMonitoringEvent> events, int section = -1)
        {
            // ParseLogFile runs before FramesRequest. The tests read the events list after this
            // call returns.
            var loader = new LogFileLoader<CANDatagram>();
            loader.ParseLogFile(file);
            return loader.FramesRequest(100, events, section).ToList();
        }

        [Theory]
        [InlineData("save.csv")]
        [InlineData("save.asc")]
        public void SaveDataWritesTheBufferOldestFirstWithItsEventsAndLoadsBackToTheSameRows(string name)
        {
            string file = ControlSession.TempFile(name);
            List<string[]> saved;
            using (var s = ControlSession.Can(4))
            {
                s.Play();
                // Six frames go into a buffer of four. Only the last four are kept and saved, and
                // they read back at 0.03 to 0.06 seconds, oldest first.
                s.Send(s.Frame(0x100, 1), s.Frame(0x200, 2), s.Frame(0x300, 3, 4, 5), s.Frame(0x123, 4), s.Frame(0x18FEF100, 5), s.Frame(0x100, 6));
                s.Stop();
                saved = s.Rows();
                s.Control.SaveData(file);
            }

            var events = new List<IMonitoringEvent>();
            // Rounding to six places compares the times at the precision the rows show (0.030000)
            // and ignores smaller differences.
            Assert.Equal(new[] { 0.03, 0.04, 0.05, 0.06 }, ReadBack(file, events).Select(d => Math.Round(d.onlineTimestamp, 6)));
            // The online start event and the monitoring start event are written with the frames,
            // in that order.
            Assert.Equal(new[] { "ServerOnlineStart", "ServerMonitoringStart" }, events.Select(e => e.EventType.ToString()));

            using (var s = ControlSession.Can(4))
            {
                // Loading into a fresh session of the same size must give the same rows that were
                // shown before saving.
                s.Control.LoadData(file, -1);
                Assert.Equal(saved, s.Rows());
            }
        }

        [Fact]
        public void WhileFrozenSaveDataWritesTheFrozenBuffer()
        {
            string file = ControlSession.TempFile("frozen.csv");
            using (var s = ControlSession.Can(100))
            {
                s.Play();
                s.Send(s.Frame(0x100, 1), s.Frame(0x200, 2));
                s.Freeze();
                // 0x300 is sent after Freeze, so it must not appear in the file.
                s.Send(s.Frame(0x300, 3));
                s.Control.SaveData(file);
            }
            Assert.Equal(new uint[] { 0x100, 0x200 }, ReadBack(file, new List<IMonitoringEvent>()).Select(d => d.id));
        }

        [Fact]
        public void LoadDataReadsTheChosenSectionOfAFile()
        {
            string file = ControlSession.TempFile("sections.csv");
            using (var s = ControlSession.Can(100))
            {
                s.Play();
                s.Send(s.Frame(0x100, 1), s.Frame(0x200, 2));
                s.Stop();
                s.Control.SaveData(file);
            }
            // The log file library appends a second section to the file.
            var cookie = LogFileHelper.CreateWriteCookie(file, true, LogFileBusType.CAN);
            // The appended second section holds one TX frame, 0x300, with the single byte 9 at 7
            // seconds.
            var second = new CANDatagram { id = 0x300, direction = Direction.TX, dataLengthCode = 1, rawBytes = new byte[] { 9 }, onlineTimestamp = 7, applicationTimestamp = 7 };
            Assert.True(LogFileHelper.Write(cookie, new IGenericLogFileLineContainer[] { new GenericLogFileLineContainer(second) }));

            using (var s = ControlSession.Can(100))
            {
                // Section 0 is the one SaveData wrote. -1 picks the last section in the file, and
                // 1 picks the same second section, identified here by its byte 09.
                s.Control.LoadData(file, 0);
                Assert.Equal(new[] { "0x100", "0x200" }, s.Column(Property.Id));
                s.Control.LoadData(file, -1);
                Assert.Equal(new[] { "0x300" }, s.Column(Property.Id));
                s.Control.LoadData(file, 1);
                Assert.Equal(new[] { "09" }, s.Column(Property.RawBytes));
            }
        }

        /// <summary>
        /// Saving merges frames and events by time; an empty side leaves the other as it is.
        /// </summary>
        [Fact]
        public void MergeWithAnEmptySideGivesTheOtherSide()
        {
            // The comparer a - b orders ints ascending. With either side empty, Merge must return
            // the other side unchanged.
            Assert.Equal(new[] { 1, 2 }, new int[0].Merge(new[] { 1, 2 }, (a, b) => a - b));
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2 }.Merge(new int[0], (a, b) => a - b));
        }

        [Fact]
        public void AFileThatCannotBeWrittenGivesTheSaveErrorCode()
        {
            // The test relies on this directory not existing, so the file cannot be created and
            // saving fails with 1108.
            string file = Path.Combine(ControlSession.TempFile("no such directory"), "save.csv");
            var buffer = new StaticBuffer<CANDatagram>(4);
            Assert.Equal(1108, Assert.Throws<LogFileException>(() => CommonKernelBuilder.SaveLogFile(buffer, buffer, buffer.Items, file)).ErrorCode);
        }

        [Fact]
        public void EachBusSavesAndLoadsBackEveryField()
        {
            // Fields are set to values such as (BusStatus)1, controllerID 2 and checksum 0x5A
            // rather than left at their defaults. A field lost by the save or the load would then
            // show up in AssertSameFields.
            RoundTrip(i => new CANDatagram
            {
                id = 0x100u + (uint)i, idFormat = IdFormat.Extended, direction = Direction.TX, busStatus = (BusStatus)1, controllerID = 2,
                dataLengthCode = 3, onlineTimestamp = i * 0.1, applicationTimestamp = i * 0.1 + 0.001, deltatime = 0.1,
                rawBytes = new byte[] { 1, 2, (byte)i }, frameType = CANFrameType.CAN_DATA
            });
            RoundTrip(i => new LINDatagram
            {
                id = (byte)i, controllerID = 1, dataLengthCode = 2, direction = Direction.RX, eventID = (EventID)1, eventSubID = (EventIDDetail)1,
                onlineTimestamp = i * 0.1, applicationTimestamp = i * 0.1, deltatime = 0.1, rawBytes = new byte[] { 7, (byte)i },
                frameStatus = (FrameStatus)1, checksum = 0x5A, checksumMode = (ChecksumMode)1, frameType = LINFrameType.Data
            });
            RoundTrip(i => new FLXDatagram
            {
                id = (ushort)(10 + i), clusterID = 1, channel = FLXChannel.flxChannelB, cycleCount = (byte)i, dataLengthCode = 2,
                onlineTimestamp = i * 0.1, applicationTimestamp = i * 0.1, deltatime = 0.1, direction = Direction.RX, payloadPreambleBit = true,
                nullFrameBit = true, syncBit = true, startUpBit = true, crcHeader = 0x123, messageStatusSupported = true,
                messageStatus = FLXMessageStatus.Active, rawBytes = new byte[] { 0xAB, (byte)i }
            });
        }

        /// <summary>
        /// Six datagrams through a buffer of four, saved and loaded again by the kernel builders'
        /// common code: the same four datagrams, oldest first, and the same events.
        /// </summary>
        private static void RoundTrip<T>(Func<int, T> datagram) where T : struct
        {
            // The file is named after the datagram type, so each bus writes its own file.
            string file = ControlSession.TempFile(typeof(T).Name + ".asc");
            var source = new StaticBuffer<T>(4);
            // Six adds into four slots keep datagrams 3 to 6, which is why the loop below compares
            // each slot with datagram(i + 3).
            for (int i = 1; i <= 6; i++)
                source.Add(datagram(i));
            // The monitoring start event at 0.25 s is what the loaded buffer's MonitorOffset must
            // equal, and the first event's time is what its OnlineStart must equal.
            source.SetEvents(new IMonitoringEvent[]
            {
                new MonitoringEvent(MonitoringEventType.ServerOnlineStart, 0.0, OnlineStart),
                new MonitoringEvent(MonitoringEventType.ServerMonitoringStart, 0.25, OnlineStart.AddSeconds(0.25))
            });
            CommonKernelBuilder.SaveLogFile(source, source, source.Items, file);

            var target = new StaticBuffer<T>(4);
            // Section -1 loads the file's last section, which here is its only one.
            CommonKernelBuilder.LoadLogFile(target, target, target.Items, file, -1);

            Assert.Equal(4, target.Count);
            Assert.Equal(0.25, target.MonitorOffset);
            Assert.Equal(OnlineStart, target.OnlineStart);
            // Items is a ring of four slots starting at StartPosition, so (StartPosition + i) % 4
            // walks it oldest first. With StartPosition 2, slots 2, 3, 0 and 1 must hold datagrams
            // 3 to 6.
            for (int i = 0; i < 4; i++)
                AssertSameFields(datagram(i + 3), target.Items[(target.StartPosition + i) % 4]);
        }

        private static void AssertSameFields<T>(T expected, T actual)
        {
            // Every public field is compared, so a field added to a datagram type is checked
            // without changing this method.
            foreach (var field in typeof(T).GetFields())
            {
                object e = field.GetValue(expected), a = field.GetValue(actual);
                // Byte arrays are compared as byte[], so the check runs element by element.
                if (e is byte[])
                    Assert.Equal((byte[])e, (byte[])a);
                else
                    Assert.Equal(e, a);
            }
        }
    }
}
