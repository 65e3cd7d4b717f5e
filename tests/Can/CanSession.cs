using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView;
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

namespace Tests.Can
{
    /// <summary>
    /// One CAN monitor window as the example host joins it: the stubs' services registered, the
    /// control configured with samples/can/config.xml, the host answering StateChangedRequest with
    /// ExternalStateChanged, frames sent into MonitoringClient; rows are read from the control's kernel.
    /// </summary>
    internal sealed class CanSession : IDisposable
    {
        public static readonly Property[] Columns =
            { Property.Id, Property.Name, Property.DataLengthCode, Property.RawBytes, Property.OnlineTimestamp, Property.Identifier };

        private static readonly long OnlineStart = new DateTime(2026, 12, 14, 8, 0, 0).Ticks;
        private readonly List<IMonitoringEvent> events = new List<IMonitoringEvent>
        {
            new MonitoringEvent(MonitoringEventType.ServerOnlineStart, 0.0, new DateTime(OnlineStart)),
            new MonitoringEvent(MonitoringEventType.ServerMonitoringStart, 0.0, new DateTime(OnlineStart))
        };
        private readonly Form form = new Form();
        private double time;

        public CanSession(int bufferSize, bool j1939 = false, string configuration = null)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            BusNavigatorServiceProvider.Register<IResourceService>(new PlaceholderResourceService());
            BusNavigatorServiceProvider.Register<IErrorMessageService>(new ErrorMessageService());
            var c = new ViewConfiguration
            {
                BusType = BusType.CAN,
                BufferSize = bufferSize,
                IsCyclic = true,
                J1939Decoding = j1939,
                ParentNode = BusConfiguration.Load(configuration ?? Sample("can", "config.xml"))
            };
            Control = new BusMonitoringControl();
            Control.StateChangedRequest += (sender, e) => Control.ExternalStateChanged(e.NewState);
            form.Controls.Add(Control);
            Control.Configure(c, new PropertyValue<bool>(true), new Defaults());
            // The window gets its handles but is not shown: the error service shows message boxes
            // only over an open form.
            form.CreateControl();
            Assert.NotEqual(IntPtr.Zero, Control.Handle);
            Assert.Equal(0, Application.OpenForms.Count);
            Pump(50);
        }

        public BusMonitoringControl Control { get; private set; }

        public MonitorController Controller
        {
            get
            {
                return (MonitorController)typeof(BusMonitoringControl)
                    .GetField("monitorController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Control);
            }
        }

        public IKernel Kernel
        {
            get { return Controller.Kernel; }
        }

        public VirtualTreeListView TreeView
        {
            get { return Control.Controls.Find("treeView", true).OfType<VirtualTreeListView>().Single(); }
        }

        public void Dispose()
        {
            Control.Dispose();
            form.Dispose();
        }

        /// <summary>Chooses a view from the toolbar's view menu, as a user does.</summary>
        public void ChooseView(string menuItemName)
        {
            var button = (ToolStripDropDownButton)Control.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single().Items["viewModeButton"];
            var item = button.DropDownItems[menuItemName];
            typeof(BusMonitoringControl).GetMethod("toolStripDropDownButton1_DropDownItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Control, new object[] { button, new ToolStripItemClickedEventArgs(item) });
        }

        /// <summary>A click on the header of the column showing the property; returns the column's sort mark.</summary>
        public SortOrder ClickHeader(Property property)
        {
            var column = TreeView.ColumnModel.Single(c => c.ID == (int)property);
            TreeView.ColumnModel.IncrementSorting(column);
            return column.SortOrder;
        }

        public void Play()
        {
            Controller.Start();
            Pump(20);
        }

        public void Freeze()
        {
            Controller.Pause();
        }

        public void Stop()
        {
            Controller.Stop();
        }

        /// <summary>Sends one batch through the monitoring client and waits until the live buffer holds it.</summary>
        public void Send(params CANDatagram[] frames)
        {
            var buffer = Controller.DataProcessor.Buffer;
            int expected = Math.Min(buffer.Count + frames.Length, buffer.Capacity);
            var batch = new TimeSortedList();
            foreach (var frame in frames)
                batch.Add(new TimeStampEntry(frame.onlineTimestamp, new CanMonitoringFrame(frame)));
            Control.MonitoringClient.OnNewMessages(batch,
                new MonitoringTimestampConversions(OnlineStart, OnlineStart, -1, new List<long>(), events));
            var last = frames[frames.Length - 1];
            WaitUntil(() => buffer.Count == expected && LiveContains(last.onlineTimestamp));
            Pump(20);
        }

        private bool LiveContains(double onlineTimestamp)
        {
            var buffer = (torneTec.BusNavigator.BusMonitoringControl.Data.StaticBuffer<CANDatagram>)Controller.DataProcessor.Buffer;
            lock (buffer.SyncRoot)
                return buffer.Items.Take(buffer.Count).Any(d => d.onlineTimestamp == onlineTimestamp);
        }

        public CANDatagram Frame(uint id, params byte[] data)
        {
            time += 0.01;
            return new CANDatagram
            {
                id = id,
                idFormat = id > 0x7FF ? IdFormat.Extended : IdFormat.Standard,
                direction = Direction.RX,
                controllerID = 0,
                dataLengthCode = (byte)data.Length,
                onlineTimestamp = time,
                applicationTimestamp = time,
                rawBytes = data,
                frameType = CANFrameType.CAN_DATA
            };
        }

        /// <summary>All rows of the current view with the values of <see cref="Columns"/>, trimmed.</summary>
        public List<string[]> Rows()
        {
            return Lines().Select(l => l.Values.Select(v => (v ?? "").Trim()).ToArray()).ToList();
        }

        public List<ILineData> Lines()
        {
            var kernel = Kernel;
            lock (kernel.SyncRoot)
            {
                int count = kernel.Count;
                if (count == 0)
                    return new List<ILineData>();
                return kernel.GetLineData(0, count - 1, Columns.Select(p => (int)p).ToList());
            }
        }

        public List<string> Column(Property property)
        {
            int index = Array.IndexOf(Columns, property);
            return Rows().Select(r => r[index]).ToList();
        }

        public static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>A file of samples/ at the repository root (two levels above this source file).</summary>
        public static string Sample(string bus, string file)
        {
            return Path.Combine(SourceDirectory(), "..", "..", "samples", bus, file);
        }

        private static string SourceDirectory([CallerFilePath] string source = "")
        {
            return Path.GetDirectoryName(source);
        }

        /// <summary>A new file name in a directory of its own under the temp directory.</summary>
        public static string TempFile(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), "Tests.Can", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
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
                        ScrollMode = VirtualTreeListView.ScrollMode.Tail,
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
