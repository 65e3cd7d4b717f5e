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
using torneTec.BusNavigator.BusMonitoringControl.Data;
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

namespace Tests.Lin
{
    /// <summary>
    /// One LIN monitor window as the example host joins it: the stubs' services registered, the
    /// control configured for BusType.D2XX (the LIN bus) with samples/lin/config.xml, the host
    /// answering StateChangedRequest with ExternalStateChanged, frames sent into MonitoringClient;
    /// rows are read from the control's kernel.
    /// </summary>
    internal sealed class LinSession : IDisposable
    {
        public static readonly Property[] Columns =
        {
            Property.Id, Property.Identifier, Property.Name, Property.Type, Property.DataLengthCode, Property.RawBytes,
            Property.Checksum, Property.ChecksumMode, Property.FrameStatus, Property.EventID, Property.EventSubID, Property.IconName
        };

        private static readonly long OnlineStart = new DateTime(2026, 12, 14, 8, 0, 0).Ticks;
        private readonly List<IMonitoringEvent> events = new List<IMonitoringEvent>
        {
            new MonitoringEvent(MonitoringEventType.ServerOnlineStart, 0.0, new DateTime(OnlineStart)),
            new MonitoringEvent(MonitoringEventType.ServerMonitoringStart, 0.0, new DateTime(OnlineStart))
        };
        private readonly Form form = new Form();
        private double time;

        public LinSession()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            BusNavigatorServiceProvider.Register<IResourceService>(new PlaceholderResourceService());
            BusNavigatorServiceProvider.Register<IErrorMessageService>(new ErrorMessageService());
            var c = new ViewConfiguration
            {
                BusType = BusType.D2XX,
                BufferSize = 100,
                IsCyclic = true,
                ParentNode = BusConfiguration.Load(Sample("config.xml"))
            };
            Control = new BusMonitoringControl();
            Control.StateChangedRequest += (sender, e) => Control.ExternalStateChanged(e.NewState);
            form.Controls.Add(Control);
            Control.Configure(c, new PropertyValue<bool>(true), new Defaults());
            form.Show();
            Pump(50);
            Controller.Start();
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

        public void Dispose()
        {
            Control.Dispose();
            form.Dispose();
        }

        /// <summary>Chooses a view from the toolbar's view menu, as a user does.</summary>
        public void ChooseView(string menuItemName)
        {
            var button = (ToolStripDropDownButton)Control.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single().Items["viewModeButton"];
            typeof(BusMonitoringControl).GetMethod("toolStripDropDownButton1_DropDownItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Control, new object[] { button, new ToolStripItemClickedEventArgs(button.DropDownItems[menuItemName]) });
        }

        /// <summary>A click on the header of the column showing the property; returns the column's sort mark.</summary>
        public SortOrder ClickHeader(Property property)
        {
            var treeView = Control.Controls.Find("treeView", true).OfType<VirtualTreeListView>().Single();
            var column = treeView.ColumnModel.Single(c => c.ID == (int)property);
            treeView.ColumnModel.IncrementSorting(column);
            return column.SortOrder;
        }

        /// <summary>Sends one batch through the monitoring client and waits until the live buffer holds it.</summary>
        public void Send(params LINDatagram[] frames)
        {
            var buffer = (StaticBuffer<LINDatagram>)Controller.DataProcessor.Buffer;
            int expected = Math.Min(buffer.Count + frames.Length, buffer.Capacity);
            var batch = new TimeSortedList();
            foreach (var frame in frames)
                batch.Add(new TimeStampEntry(frame.onlineTimestamp, new LinMonitoringFrame(frame)));
            Control.MonitoringClient.OnNewMessages(batch,
                new MonitoringTimestampConversions(OnlineStart, OnlineStart, -1, new List<long>(), events));
            double last = frames[frames.Length - 1].onlineTimestamp;
            WaitUntil(() =>
            {
                lock (buffer.SyncRoot)
                    return buffer.Count == expected && buffer.Items.Take(buffer.Count).Any(d => d.onlineTimestamp == last);
            });
            Pump(20);
        }

        /// <summary>A data frame with the enhanced checksum of its protected identifier and bytes.</summary>
        public LINDatagram Frame(byte id, params byte[] data)
        {
            int pid = id | (((id ^ id >> 1 ^ id >> 2 ^ id >> 4) & 1) << 6) | ((~(id >> 1 ^ id >> 3 ^ id >> 4 ^ id >> 5) & 1) << 7);
            int sum = data.Aggregate(pid, (s, b) => s + b > 255 ? s + b - 255 : s + b);
            time += 0.01;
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
        public LINDatagram Event(EventID eventID)
        {
            time += 0.01;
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

        public static string Sample(string file, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "..", "..", "samples", "lin", file);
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
