/*
 * Drives a BusMonitoringControl through a CAN ControlSession. Its answer callback plays the host:
 * each requested MonitorState is recorded, the optional BusInterfaceDevice is stopped or started
 * around it, and the state is handed back through ExternalStateChanged. Tests post frames or
 * replay a sample file, wait for the data processor, pump messages and read rows from the kernel.
 * They also check the state requests sent to the host, freeze and stop behaviour, cyclic and
 * non-cyclic buffers, and that the private consumerThread ends on dispose or reconfigure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Control;
using torneTec.BusNavigator.Stubs.Device;
using Xunit;
using static Tests.ControlSession;

namespace Tests.Live
{
    /// <summary>
    /// Live CAN monitoring through the control as the example host joins it: services registered,
    /// Configure for CAN, the host answers StateChangedRequest with ExternalStateChanged, frames go
    /// into MonitoringClient, rows are read back from the control's kernel.
    /// </summary>
    public class LiveCanTests : IDisposable
    {
        private static readonly Property[] Columns =
            { Property.Id, Property.Name, Property.ControllerName, Property.Direction, Property.DataLengthCode, Property.RawBytes };

        /// <summary>
        /// Every state the control asked the host for, in order. Tests compare it whole, so any
        /// extra request fails them.
        /// </summary>
        private readonly List<MonitorState> requests = new List<MonitorState>();
        private ControlSession s;

        /// <summary>
        /// xUnit calls this after each test. Every test calls Start first, so s is set by then.
        /// </summary>
        public void Dispose()
        {
            s.Dispose();
        }

        [Fact]
        public void DeviceTrafficShowsAsRowsUntilStopped()
        {
            var cookie = LogFileHelper.CreateReadCookie(Sample("can", "traffic.csv"));
            // Event lines are dropped, so only CANDatagram frames are replayed by the device.
            var traffic = LogFileHelper.LineIterator(cookie, 0, double.MinValue)
                .Where(l => !l.ContainsEventData).Select(l => (CANDatagram)l.AsDatagram()).ToList();
            var control = new BusMonitoringControl();
            var device = new BusInterfaceDevice<CANDatagram>(traffic, 20, control.MonitoringClient);
            Start(100, true, device, control);
            // Frames arrive on other threads, so the test waits for the count instead of reading
            // at once.
            WaitUntil(() => s.Kernel.Count >= 6);

            var rows = s.Rows().Take(6).ToArray();
            Assert.Equal(new[] { "0x100", "0x200", "0x300", "0x18fef100", "0x100", "0x123" }, rows.Select(r => r[0]).ToArray());
            Assert.Equal(new[] { "EngineData", "Chassis", "BatteryData", "CruiseControlVehicleSpeed", "EngineData", "---" }, rows.Select(r => r[1]).ToArray());
            Assert.All(rows, r => Assert.Equal("Gateway", r[2]));
            Assert.Equal(new[] { "RX", "RX", "TX", "RX", "RX", "RX" }, rows.Select(r => r[3]).ToArray());
            Assert.Equal(new[] { "8", "8", "3", "8", "8", "4" }, rows.Select(r => r[4]).ToArray());
            Assert.Equal("de ad be ef", rows[5][5]);
            Assert.Equal("Running", StatusText());

            s.Controller.Stop();
            Assert.Equal(new[] { MonitorState.Running, MonitorState.Stopped }, requests.ToArray());
            Assert.False(device.IsRunning);
            // After the queue drains, two pumps with the same count show that nothing more reaches
            // the kernel once stopped.
            WaitUntil(() => s.Controller.DataProcessor.QueueSize == 0);
            Pump(100);
            int count = s.Kernel.Count;
            Pump(200);
            Assert.Equal(count, s.Kernel.Count);
            Assert.Equal("Stopped", StatusText());
        }

        [Fact]
        public void FreezeKeepsTheViewAndPlayShowsWhatCameMeanwhile()
        {
            Start(100, true);
            s.Post(s.Frame(0x100, 1), s.Frame(0x200, 2));
            s.WaitForRows(2);

            s.Controller.Pause();
            s.Post(s.Frame(0x100, 3), s.Frame(0x200, 4), s.Frame(0x100, 5));
            // While paused, frames still reach the processor's buffer (five in all) but the kernel
            // keeps showing the two rows from before the pause.
            WaitUntil(() => s.Controller.DataProcessor.Buffer.Count == 5);
            Pump(300);
            Assert.Equal(2, s.Kernel.Count);
            Assert.Equal(new[] { "01", "02" }, s.Rows().Select(r => r[5]).ToArray());

            s.Controller.Start();
            // Resuming from Frozen adds no new request after Frozen, yet the state is Running and
            // all five buffered frames show.
            Assert.Equal(new[] { MonitorState.Running, MonitorState.Frozen }, requests.ToArray());
            Assert.Equal(MonitorState.Running, s.Controller.MonitorState);
            Assert.Equal(new[] { "01", "02", "03", "04", "05" }, s.Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void StopFromFrozenReturnsToLiveData()
        {
            Start(100, true);
            s.Post(s.Frame(0x100, 1));
            s.WaitForRows(1);
            s.Controller.Pause();
            s.Post(s.Frame(0x200, 2), s.Frame(0x100, 3));
            WaitUntil(() => s.Controller.DataProcessor.Buffer.Count == 3);

            // Stopping while frozen shows every buffered frame, including the two that came during
            // the pause.
            s.Controller.Stop();
            Assert.Equal(MonitorState.Stopped, s.Controller.MonitorState);
            Assert.Equal(new[] { "01", "02", "03" }, s.Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void StopTakesAllReceivedFramesAndPlayStartsEmpty()
        {
            Start(200000, true);
            // The buffer of 200000 holds all 100000 frames, and Stop must take in every queued
            // frame before it returns.
            s.Post(Enumerable.Range(0, 100000).Select(i => s.Frame(0x100, (byte)i)).ToArray());

            s.Controller.Stop();
            Assert.Equal(100000, s.Kernel.Count);
            // Starting again clears the view, so no old rows remain.
            s.Controller.Start();
            Pump(300);
            Assert.Equal(0, s.Kernel.Count);
        }

        [Fact]
        public void NonCyclicBufferStopsMonitoringWhenFull()
        {
            // With room for 4 frames and no cycling, the fifth frame ends monitoring: the host is
            // asked for Stopped and only 01 to 04 remain.
            Start(4, false);
            s.Post(Enumerable.Range(1, 6).Select(i => s.Frame(0x100, (byte)i)).ToArray());
            WaitUntil(() => s.Controller.MonitorState == MonitorState.Stopped);
            Pump(300);

            Assert.Equal(new[] { MonitorState.Running, MonitorState.Stopped }, requests.ToArray());
            Assert.Equal(new[] { "01", "02", "03", "04" }, s.Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void CyclicBufferReplacesItsOldestFrames()
        {
            Start(4, true);
            s.Post(Enumerable.Range(1, 6).Select(i => s.Frame(0x100, (byte)i)).ToArray());
            // The wait needs both conditions: the queue drained and the buffer settled at its size
            // of 4, after 05 and 06 pushed out 01 and 02.
            WaitUntil(() => s.Controller.DataProcessor.QueueSize == 0 && s.Controller.DataProcessor.Buffer.Count == 4);
            Pump(300);

            Assert.Equal(new[] { MonitorState.Running }, requests.ToArray());
            Assert.Equal(new[] { "03", "04", "05", "06" }, s.Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void ErrorAndStatusFramesShowWithoutIdentifierColumns()
        {
            Start(100, true);
            var data = s.Frame(0x100, 1);
            // Error and status frames are built as data frames and then retyped. The status frame
            // keeps its three bytes, which the RawBytes cell shows.
            var error = s.Frame(0);
            error.frameType = CANFrameType.CAN_ERROR;
            var status = s.Frame(0, 0x01, 0x60, 0x00);
            status.frameType = CANFrameType.CAN_STATUS;
            s.Post(data, error, status);
            s.WaitForRows(3);

            var rows = s.Rows();
            Assert.Equal("EngineData", rows[0][1]);
            Assert.NotEqual("", rows[0][0]);
            foreach (var row in rows.Skip(1))
            {
                Assert.Equal("", row[0]);
                Assert.Equal("Gateway", row[2]);
            }
            Assert.Equal("01 60 00", rows[2][5]);
        }

        [Fact]
        public void DisposeEndsTheConsumerThread()
        {
            Start(100, true);
            s.Post(s.Frame(0x100, 1));
            s.WaitForRows(1);
            object processor = s.Controller.DataProcessor;
            // consumerThread is a private field, read by reflection. Join(2000) is true only if
            // the thread ends within two seconds.
            var consumer = (System.Threading.Thread)processor.GetType()
                .GetField("consumerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(processor);

            s.Control.Dispose();
            Assert.True(consumer.Join(2000));
        }

        [Fact]
        public void ConfigureAgainAndDisposingTheFormEndTheConsumerThreads()
        {
            Start(100, true);
            Func<System.Threading.Thread> consumer = () => (System.Threading.Thread)s.Controller.DataProcessor.GetType()
                .GetField("consumerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.Controller.DataProcessor);
            var first = consumer();
            // Configuring again replaces the data processor, so consumer() returns a new thread
            // afterwards while the first one must end.
            s.Control.Configure(Configuration(BusType.CAN, 100), new PropertyValue<bool>(true), new ControlSession.Defaults(Columns));
            Assert.True(first.Join(2000));

            var second = consumer();
            // Disposing the form that holds the control must end the current consumer thread as
            // well.
            s.Control.FindForm().Dispose();
            Assert.True(second.Join(2000));
        }

        private void Start(int bufferSize, bool cyclic, BusInterfaceDevice<CANDatagram> device = null, BusMonitoringControl control = null)
        {
            control = control ?? new BusMonitoringControl();
            // The host's answer: the traffic source stops before, and starts after, the control.
            s = new ControlSession(Configuration(BusType.CAN, bufferSize, cyclic), new ControlSession.Defaults(Columns), control: control, answer: state =>
            {
                // Recorded before anything else, so requests keeps the order in which the control
                // asked.
                requests.Add(state);
                if (device != null && state == MonitorState.Stopped)
                    device.Stop();
                control.ExternalStateChanged(state);
                if (device != null && state == MonitorState.Running)
                    device.Start();
            });
            // Starting sends the first Running request through the answer callback, which also
            // starts the device if there is one.
            s.Controller.Start();
        }

        private string StatusText()
        {
            // Searches nested controls for the status strip by name and reads its first label.
            return s.Control.Controls.Find("statusStrip1", true).OfType<StatusStrip>().Single().Items["toolStripStatusLabel1"].Text;
        }
    }
}
