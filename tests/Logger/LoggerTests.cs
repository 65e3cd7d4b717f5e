/*
 * Drives the logger end to end through its monitoring client. Each test configures a CAN logger
 * with a target path and an append flag, starts it, posts TimeSortedList batches as the device
 * would, waits up to five seconds for Finished, and stops it. Recorded files are read back with
 * LogFileLoader to check frame ids, timestamps, bytes and the monitoring events of each section.
 * Each test instance owns a fresh temporary directory, registers a recording IErrorMessageService
 * and installs a plain SynchronizationContext. Dispose puts the context back, clears the service
 * registration and deletes the directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.MonitoringControl.Loader;
using torneTec.BusNavigator.Stubs.Device;
using Xunit;

namespace Tests.Logger
{
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// Named with a new GUID per instance, and xUnit builds a new instance for each test, so
        /// tests never share files; Dispose removes it recursively.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "LoggerTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects each ShowError call the logger makes through the service provider; tests assert
        /// that it stays empty or holds exactly the expected tuple.
        /// </summary>
        private readonly RecordingErrorMessageService errors = new RecordingErrorMessageService();
        /// <summary>
        /// Captured at construction so that Dispose can restore the runner thread's context after
        /// the constructor replaced it.
        /// </summary>
        private readonly SynchronizationContext previousContext = SynchronizationContext.Current;

        public LoggerTests()
        {
            Directory.CreateDirectory(dir);
            // Registered before any logger is built, so errors the logger reports through the
            // provider land in this recorder.
            BusNavigatorServiceProvider.Register<IErrorMessageService>(errors);
            // The logger raises Finished through the context of the thread that built it; a plain
            // context raises it on the logger's own helper thread.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        }

        public void Dispose()
        {
            // The context is restored and the service registration replaced with null before the
            // directory is removed, so nothing from this test carries over to the next.
            SynchronizationContext.SetSynchronizationContext(previousContext);
            BusNavigatorServiceProvider.Register<IErrorMessageService>(null);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RecordsTheFramesAndEventsOfAMonitoringSessionIntoAFileTheLoaderReadsBack()
        {
            string path = Path.Combine(dir, "record.csv");

            // Three CAN frames with ids 0x100, 0x101 and 0x102; Record gives them timestamps 1.0,
            // 1.1 and 1.2 and bytes {1, 0, id >> 8}, so frame 0 carries {1, 0, 1}.
            Assert.True(Record(path, false, 0x100, 0x101, 0x102));

            var loader = new LogFileLoader<CANDatagram>();
            Assert.True(loader.ParseLogFile(path));
            var events = new List<IMonitoringEvent>();
            // The call returns the frames and adds the recorded events to the list it is given;
            // here the last argument is -1, while the append test passes 0 and 1 to pick one
            // section each.
            var frames = loader.FramesRequest(1000, events, -1).ToList();
            Assert.Equal(new uint[] { 0x100, 0x101, 0x102 }, frames.Select(f => f.id));
            // The timestamps come back as written: 1.0 + i / 10.0 for i = 0, 1 and 2.
            Assert.Equal(new[] { 1.0, 1.1, 1.2 }, frames.Select(f => f.onlineTimestamp));
            Assert.Equal(new byte[] { 1, 0, 1 }, frames[0].rawBytes);
            // Only the start and stop events are recorded around the frames, and in that order.
            Assert.Equal(new[] { MonitoringEventType.ServerMonitoringStart, MonitoringEventType.MonitorStopped }, events.Select(e => e.EventType).ToArray());
            Assert.Empty(errors.Shown);
        }

        [Fact]
        public void AppendingRecordsTheNextSessionAsANewSection()
        {
            string path = Path.Combine(dir, "append.csv");
            // First session: one section holding frame 0x100.
            Assert.True(Record(path, false, 0x100));

            // With append set, the second session is written as a new section after the first
            // instead of replacing the file.
            Assert.True(Record(path, true, 0x200, 0x201));

            var loader = new LogFileLoader<CANDatagram>();
            loader.ParseLogFile(path);
            // Section 0 holds only the first session's frame and section 1 only the second's, so
            // appending does not merge sessions.
            Assert.Equal(new uint[] { 0x100 }, loader.FramesRequest(1000, new List<IMonitoringEvent>(), 0).Select(f => f.id));
            Assert.Equal(new uint[] { 0x200, 0x201 }, loader.FramesRequest(1000, new List<IMonitoringEvent>(), 1).Select(f => f.id));
        }

        [Fact]
        public void AFileThatCannotBeWrittenIsReportedAndNothingIsRecorded()
        {
            // The subfolder "missing" is never created, so the file cannot be opened for writing.
            string path = Path.Combine(dir, "missing", "record.csv");
            var logger = new torneTec.BusNavigator.Logger.Logger();
            bool finished = false;
            logger.Finished += (sender, e) => finished = true;
            logger.Configure(BusType.CAN, false, path);

            // Start followed at once by Stop with no batch posted, so the open failure alone must
            // produce the error.
            logger.Start();
            logger.Stop();

            // Exactly one error: the open-file code in message format, with the text "Logger
            // <path>".
            Assert.Equal(new[] { Tuple.Create((int)MonitoringErrorMessageEnum.OperationFailedOpenDatFile, DialogFormat.Message, "Logger <" + path + ">") }, errors.Shown);
            // A failed open raises no Finished and leaves no file behind.
            Assert.False(finished);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AFrameThatCannotBeRecordedEndsTheRecordingWithFinished()
        {
            var logger = new torneTec.BusNavigator.Logger.Logger();
            bool finished = false;
            logger.Finished += (sender, e) => finished = true;
            // The logger is set up for CAN but is fed a LIN frame with an empty payload, which is
            // the frame it cannot record.
            logger.Configure(BusType.CAN, false, Path.Combine(dir, "lin.csv"));
            logger.Start();
            var batch = new TimeSortedList();
            batch.Add(new TimeStampEntry(1.0, new LinMonitoringFrame(new LINDatagram { applicationTimestamp = 1.0, rawBytes = new byte[0] })));
            var clock = Stopwatch.StartNew();
            // The same batch is posted again every 10 ms because lists that arrive before the
            // logger thread runs are dropped; the loop ends once Finished fires or after five
            // seconds.
            while (!finished && clock.ElapsedMilliseconds < 5000)
            {
                logger.MonitoringClient.OnNewMessages(batch, null);
                Thread.Sleep(10);
            }
            logger.Stop();
            // Finished is raised even though the recording ended on a bad frame rather than on a
            // stop event.
            Assert.True(finished);
        }

        /// <summary>
        /// One monitoring session through the logger's monitoring client, as the device sends it: a
        /// batch with the monitoring start and the frames, then the batch with the stop event, which
        /// ends the recording; then the host stops the logger. Returns whether Finished was raised.
        /// </summary>
        private static bool Record(string path, bool append, params uint[] ids)
        {
            var logger = new torneTec.BusNavigator.Logger.Logger();
            bool finished = false;
            logger.Finished += (sender, e) => finished = true;
            logger.Configure(BusType.CAN, append, path);
            logger.Start();
            // Lists that arrive before the logger thread has set itself running are dropped.
            var state = typeof(torneTec.BusNavigator.Logger.Logger).GetField("_state", BindingFlags.NonPublic | BindingFlags.Instance);
            var started = Stopwatch.StartNew();
            // Polled every 10 ms for at most five seconds; after the timeout the batches are
            // posted anyway.
            while (state.GetValue(logger).ToString() != "RUNNING" && started.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);

            var batch = new TimeSortedList();
            // The monitoring start event at 0.5 sorts ahead of the first frame at 1.0.
            batch.Add(new TimeStampEntry(0.5, new MonitoringEvent(MonitoringEventType.ServerMonitoringStart, 0.5, DateTime.Now)));
            for (int i = 0; i < ids.Length; i++)
            {
                // For i = 2 with id 0x102 this gives timestamps 1.2 and bytes {1, 0, 1}, the last
                // byte being id >> 8 cut to a byte.
                var datagram = new CANDatagram
                {
                    id = ids[i], onlineTimestamp = 1.0 + i / 10.0, applicationTimestamp = 1.0 + i / 10.0,
                    dataLengthCode = 3, rawBytes = new byte[] { 1, 0, (byte)(ids[i] >> 8) }
                };
                batch.Add(new TimeStampEntry(datagram.onlineTimestamp, new CanMonitoringFrame(datagram)));
            }
            // The start event and the frames travel in one batch, and the stop event follows in a
            // batch of its own.
            logger.MonitoringClient.OnNewMessages(batch, null);
            var stop = new TimeSortedList();
            stop.Add(new TimeStampEntry(2.0, new MonitoringEvent(MonitoringEventType.MonitorStopped, 2.0, DateTime.Now)));
            logger.MonitoringClient.OnNewMessages(stop, null);

            var clock = Stopwatch.StartNew();
            // Finished arrives on the logger's helper thread through the plain context, so the
            // flag is polled here.
            while (!finished && clock.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);
            // Stop is called whether or not Finished came, so the logger is shut down before the
            // result is returned.
            logger.Stop();
            return finished;
        }

        /// <summary>
        /// Test double for the error service: it records each call in order and shows nothing.
        /// </summary>
        private class RecordingErrorMessageService : IErrorMessageService
        {
            /// <summary>
            /// Holds (code, format, text) tuples in call order; the asserts compare against them
            /// directly.
            /// </summary>
            public readonly List<Tuple<int, DialogFormat, string>> Shown = new List<Tuple<int, DialogFormat, string>>();

            public void ShowError(int errorCode, DialogFormat format, string text)
            {
                Shown.Add(Tuple.Create(errorCode, format, text));
            }
        }
    }
}
