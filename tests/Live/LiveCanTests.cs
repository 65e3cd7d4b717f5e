using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.MonitoringControl.Control;
using torneTec.BusNavigator.Stubs.Device;
using torneTec.BusNavigator.Stubs.Services;
using Xunit;
using SortOrder = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel.SortOrder;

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

        private readonly long onlineStart = new DateTime(2026, 12, 14, 8, 0, 0).Ticks;
        private readonly List<IMonitoringEvent> events = new List<IMonitoringEvent>();
        private readonly List<MonitorState> requests = new List<MonitorState>();
        private readonly Form form = new Form();
        private BusMonitoringControl control;
        private double time;

        public LiveCanTests()
        {
            BusNavigatorServiceProvider.Register<IResourceService>(new PlaceholderResourceService());
            BusNavigatorServiceProvider.Register<IErrorMessageService>(new ErrorMessageService());
            events.Add(new MonitoringEvent(MonitoringEventType.ServerOnlineStart, 0.0, new DateTime(onlineStart)));
            events.Add(new MonitoringEvent(MonitoringEventType.ServerMonitoringStart, 0.0, new DateTime(onlineStart)));
        }

        public void Dispose()
        {
            if (!control.IsDisposed)
                control.Dispose();
            form.Dispose();
        }

        [Fact]
        public void DeviceTrafficShowsAsRowsUntilStopped()
        {
            var cookie = LogFileHelper.CreateReadCookie(Sample("can", "traffic.csv"));
            var traffic = LogFileHelper.LineIterator(cookie, 0, double.MinValue)
                .Where(l => !l.ContainsEventData).Select(l => (CANDatagram)l.AsDatagram()).ToList();
            control = new BusMonitoringControl();
            var device = new BusInterfaceDevice<CANDatagram>(traffic, 20, control.MonitoringClient);
            Start(100, true, device);
            WaitUntil(() => Kernel.Count >= 6);

            var rows = Rows().Take(6).ToArray();
            Assert.Equal(new[] { "0x100", "0x200", "0x300", "0x18fef100", "0x100", "0x123" }, rows.Select(r => r[0]).ToArray());
            Assert.Equal(new[] { "EngineData", "Chassis", "BatteryData", "CruiseControlVehicleSpeed", "EngineData", "---" }, rows.Select(r => r[1]).ToArray());
            Assert.All(rows, r => Assert.Equal("Gateway", r[2]));
            Assert.Equal(new[] { "RX", "RX", "TX", "RX", "RX", "RX" }, rows.Select(r => r[3]).ToArray());
            Assert.Equal(new[] { "8", "8", "3", "8", "8", "4" }, rows.Select(r => r[4]).ToArray());
            Assert.Equal("de ad be ef", rows[5][5]);
            Assert.Equal("Running", StatusText());

            Controller.Stop();
            Assert.Equal(new[] { MonitorState.Running, MonitorState.Stopped }, requests.ToArray());
            Assert.False(device.IsRunning);
            WaitUntil(() => Controller.DataProcessor.QueueSize == 0);
            Pump(100);
            int count = Kernel.Count;
            Pump(200);
            Assert.Equal(count, Kernel.Count);
            Assert.Equal("Stopped", StatusText());
        }

        [Fact]
        public void FreezeKeepsTheViewAndPlayShowsWhatCameMeanwhile()
        {
            Start(100, true);
            Send(Frame(0x100, 1), Frame(0x200, 2));
            WaitForRows(2);

            Controller.Pause();
            Send(Frame(0x100, 3), Frame(0x200, 4), Frame(0x100, 5));
            WaitUntil(() => Controller.DataProcessor.Buffer.Count == 5);
            Pump(300);
            Assert.Equal(2, Kernel.Count);
            Assert.Equal(new[] { "01", "02" }, Rows().Select(r => r[5]).ToArray());

            Controller.Start();
            Assert.Equal(new[] { MonitorState.Running, MonitorState.Frozen }, requests.ToArray());
            Assert.Equal(MonitorState.Running, Controller.MonitorState);
            Assert.Equal(new[] { "01", "02", "03", "04", "05" }, Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void StopFromFrozenReturnsToLiveData()
        {
            Start(100, true);
            Send(Frame(0x100, 1));
            WaitForRows(1);
            Controller.Pause();
            Send(Frame(0x200, 2), Frame(0x100, 3));
            WaitUntil(() => Controller.DataProcessor.Buffer.Count == 3);

            Controller.Stop();
            Assert.Equal(MonitorState.Stopped, Controller.MonitorState);
            Assert.Equal(new[] { "01", "02", "03" }, Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void StopTakesAllReceivedFramesAndPlayStartsEmpty()
        {
            Start(200000, true);
            Send(Enumerable.Range(0, 100000).Select(i => Frame(0x100, (byte)i)).ToArray());

            Controller.Stop();
            Assert.Equal(100000, Kernel.Count);
            Controller.Start();
            Pump(300);
            Assert.Equal(0, Kernel.Count);
        }

        [Fact]
        public void NonCyclicBufferStopsMonitoringWhenFull()
        {
            Start(4, false);
            Send(Enumerable.Range(1, 6).Select(i => Frame(0x100, (byte)i)).ToArray());
            WaitUntil(() => Controller.MonitorState == MonitorState.Stopped);
            Pump(300);

            Assert.Equal(new[] { MonitorState.Running, MonitorState.Stopped }, requests.ToArray());
            Assert.Equal(new[] { "01", "02", "03", "04" }, Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void CyclicBufferReplacesItsOldestFrames()
        {
            Start(4, true);
            Send(Enumerable.Range(1, 6).Select(i => Frame(0x100, (byte)i)).ToArray());
            WaitUntil(() => Controller.DataProcessor.QueueSize == 0 && Controller.DataProcessor.Buffer.Count == 4);
            Pump(300);

            Assert.Equal(new[] { MonitorState.Running }, requests.ToArray());
            Assert.Equal(new[] { "03", "04", "05", "06" }, Rows().Select(r => r[5]).ToArray());
        }

        [Fact]
        public void ErrorAndStatusFramesShowWithoutIdentifierColumns()
        {
            Start(100, true);
            var data = Frame(0x100, 1);
            var error = Frame(0);
            error.frameType = CANFrameType.CAN_ERROR;
            var status = Frame(0, 0x01, 0x60, 0x00);
            status.frameType = CANFrameType.CAN_STATUS;
            Send(data, error, status);
            WaitForRows(3);

            var rows = Rows();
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
            Send(Frame(0x100, 1));
            WaitForRows(1);
            object processor = Controller.DataProcessor;
            var consumer = (System.Threading.Thread)processor.GetType()
                .GetField("consumerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(processor);

            control.Dispose();
            Assert.True(consumer.Join(2000));
        }

        private void Start(int bufferSize, bool cyclic, BusInterfaceDevice<CANDatagram> device = null)
        {
            var c = new ViewConfiguration
            {
                BusType = BusType.CAN,
                BufferSize = bufferSize,
                IsCyclic = cyclic,
                ParentNode = BusConfiguration.Load(Sample("can", "config.xml"))
            };
            if (control == null)
                control = new BusMonitoringControl();
            // The host's answer: the traffic source stops before, and starts after, the control.
            control.StateChangedRequest += (sender, e) =>
            {
                requests.Add(e.NewState);
                if (device != null && e.NewState == MonitorState.Stopped)
                    device.Stop();
                control.ExternalStateChanged(e.NewState);
                if (device != null && e.NewState == MonitorState.Running)
                    device.Start();
            };
            form.Controls.Add(control);
            control.Configure(c, new PropertyValue<bool>(true), new Defaults());
            form.Show();
            Pump(50);
            Controller.Start();
        }

        /// <summary>One batch as the device hands it over: frames in time order and the session's timing.</summary>
        private void Send(params CANDatagram[] frames)
        {
            var batch = new TimeSortedList();
            foreach (var frame in frames)
                batch.Add(new TimeStampEntry(frame.onlineTimestamp, new CanMonitoringFrame(frame)));
            control.MonitoringClient.OnNewMessages(batch,
                new MonitoringTimestampConversions(onlineStart, onlineStart, -1, new List<long>(), events));
        }

        private CANDatagram Frame(uint id, params byte[] data)
        {
            time += 0.01;
            return new CANDatagram
            {
                id = id,
                idFormat = IdFormat.Standard,
                direction = Direction.RX,
                controllerID = 0,
                dataLengthCode = (byte)data.Length,
                onlineTimestamp = time,
                applicationTimestamp = time,
                rawBytes = data,
                frameType = CANFrameType.CAN_DATA
            };
        }

        private MonitorController Controller
        {
            get
            {
                return (MonitorController)typeof(BusMonitoringControl)
                    .GetField("monitorController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            }
        }

        private IKernel Kernel
        {
            get { return Controller.Kernel; }
        }

        private string StatusText()
        {
            return control.Controls.Find("statusStrip1", true).OfType<StatusStrip>().Single().Items["toolStripStatusLabel1"].Text;
        }

        private List<string[]> Rows()
        {
            var kernel = Kernel;
            lock (kernel.SyncRoot)
            {
                int count = kernel.Count;
                if (count == 0)
                    return new List<string[]>();
                return kernel.GetLineData(0, count - 1, Columns.Select(p => (int)p).ToList()).Select(l => l.Values.Select(v => v.Trim()).ToArray()).ToList();
            }
        }

        private void WaitForRows(int count)
        {
            WaitUntil(() => Kernel.Count == count);
        }

        private static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        private static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        private static string Sample(string bus, string file, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "..", "..", "samples", bus, file);
        }

        /// <summary>The host's default view: free view, tail scrolling, the columns read back.</summary>
        private class Defaults : IDefaultSettings
        {
            public ViewSettings DefaultSettings
            {
                get
                {
                    return new ViewSettings
                    {
                        Version = 1,
                        ViewMode = KernelViewMode.FreeView,
                        ScrollMode = torneTec.BusNavigator.BusNavigatorVirtualTreeListView.VirtualTreeListView.ScrollMode.Tail,
                        ConfiguredColumns = Columns.Select(p => new ExternalColumnSettings
                        {
                            ID = p.ToString(),
                            SortOrder = SortOrder.None,
                            Width = 80,
                            IsConfigured = true
                        }).ToList()
                    };
                }
            }

            public void SetDefaultSettings(ViewSettings defaultSettings)
            {
            }
        }
    }
}
