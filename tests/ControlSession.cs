/*
 * Hosts one bus monitoring control in a WinForms form for tests. It registers stub services,
 * configures the control from a bus configuration file and a Defaults object, and makes the
 * control's state-change requests answered as given. Frames are built with Frame, posted to
 * MonitoringClient as one timestamped batch, and Send waits until the controller's buffer holds
 * them. Rows are then read back through the controller's kernel. The usual order is construct,
 * Play, Send, read, then Dispose. Reflection reaches the private controller and the view-menu
 * handler. The waiting helpers pump the message loop on the test thread, so queued UI work runs
 * before values are read.
 */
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

namespace Tests
{
    /// <summary>
    /// One monitor window as the example host joins it: the stubs' services registered, the
    /// control configured with the host's defaults, the host answering StateChangedRequest with
    /// ExternalStateChanged, frames sent into MonitoringClient; rows are read from the control's kernel.
    /// </summary>
    internal sealed class ControlSession : IDisposable
    {
        /// <summary>
        /// Tests index rows by position in this array: 1 is Name, 2 DataLengthCode, 3 RawBytes and
        /// 5 Identifier.
        /// </summary>
        public static readonly Property[] CanColumns =
            { Property.Id, Property.Name, Property.DataLengthCode, Property.RawBytes, Property.OnlineTimestamp, Property.Identifier };

        /// <summary>
        /// One fixed start, in ticks, serves as the time base of every batch and of both start
        /// events.
        /// </summary>
        private static readonly long OnlineStart = new DateTime(2026, 12, 14, 8, 0, 0).Ticks;
        /// <summary>
        /// These start events are handed over with every batch as part of the timestamp
        /// conversions.
        /// </summary>
        private readonly List<IMonitoringEvent> events = new List<IMonitoringEvent>
        {
            new MonitoringEvent(MonitoringEventType.ServerOnlineStart, 0.0, new DateTime(OnlineStart)),
            new MonitoringEvent(MonitoringEventType.ServerMonitoringStart, 0.0, new DateTime(OnlineStart))
        };
        private readonly Form form;
        private readonly Defaults defaults;
        /// <summary>
        /// This is the running online timestamp. Frame adds 0.01 before each frame, so the first
        /// frame is at 0.01 and each later frame has a larger, distinct time.
        /// </summary>
        private double time;

        /// <param name="show">false: the window gets its handles but is not shown (the error service
        /// shows message boxes only over an open form).</param>
        /// <param name="answer">The host's answer to StateChangedRequest; ExternalStateChanged if none.</param>
        public ControlSession(ViewConfiguration configuration, Defaults defaults, ViewSettings settings = null, bool show = true,
            Form form = null, BusMonitoringControl control = null, Action<MonitorState> answer = null)
        {
            // The invariant culture makes cell text, such as decimal points in "52.5 km/h", match
            // the expected strings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            RegisterServices();
            this.defaults = defaults;
            this.form = form ?? new Form();
            Control = control ?? new BusMonitoringControl();
            // By default every requested state is confirmed straight away through
            // ExternalStateChanged.
            if (answer == null)
                answer = Control.ExternalStateChanged;
            Control.StateChangedRequest += (sender, e) => answer(e.NewState);
            this.form.Controls.Add(Control);
            Control.Configure(configuration, new PropertyValue<bool>(true), defaults, settings);
            if (show)
                this.form.Show();
            else
            {
                // This creates the window handles without showing the form. The asserts check that
                // the control has a handle and that no form counts as open.
                this.form.CreateControl();
                Assert.NotEqual(IntPtr.Zero, Control.Handle);
                Assert.Equal(0, Application.OpenForms.Count);
            }
            // This lets messages queued during configuration run before the test continues.
            Pump(50);
        }

        /// <summary>A CAN window, not shown, with samples/can/config.xml or the given configuration; Play starts it.</summary>
        public static ControlSession Can(int bufferSize, bool j1939 = false, string configuration = null)
        {
            // cyclic true makes the buffer a ring of bufferSize frames.
            var c = Configuration(BusType.CAN, bufferSize, true, configuration);
            c.J1939Decoding = j1939;
            return new ControlSession(c, new Defaults(CanColumns), show: false);
        }

        /// <summary>The configuration of a bus with the bus's samples/&lt;bus&gt;/config.xml or the given file.</summary>
        public static ViewConfiguration Configuration(BusType bus, int bufferSize, bool cyclic = true, string file = null)
        {
            return new ViewConfiguration
            {
                BusType = bus,
                BufferSize = bufferSize,
                IsCyclic = cyclic,
                ParentNode = BusConfiguration.Load(file ?? Sample(bus == BusType.CAN ? "can" : bus == BusType.FlexRay ? "flx" : "lin", "config.xml"))
            };
        }

        public static void RegisterServices()
        {
            BusNavigatorServiceProvider.Register<IResourceService>(new PlaceholderResourceService());
            BusNavigatorServiceProvider.Register<IErrorMessageService>(new ErrorMessageService());
        }

        public BusMonitoringControl Control { get; private set; }

        public Property[] Columns
        {
            get { return defaults.Columns; }
        }

        public MonitorController Controller
        {
            get
            {
                // The controller lives in a private field named monitorController; every property
                // below that uses Controller depends on that name.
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
            // Find searches all nested controls, and Single requires exactly one tree named
            // treeView.
            get { return Control.Controls.Find("treeView", true).OfType<VirtualTreeListView>().Single(); }
        }

        public void Dispose()
        {
            if (!Control.IsDisposed)
                Control.Dispose();
            form.Dispose();
        }

        /// <summary>Chooses a view from the toolbar's view menu, as a user does.</summary>
        public void ChooseView(string menuItemName)
        {
            // The names toolStrip1, viewModeButton and the item name must match the control's own
            // control names.
            var button = (ToolStripDropDownButton)Control.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single().Items["viewModeButton"];
            var item = button.DropDownItems[menuItemName];
            // The private click handler is called directly with a synthesized click, so the view
            // switch takes the same path as a menu click.
            typeof(BusMonitoringControl).GetMethod("viewModeButton_DropDownItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Control, new object[] { button, new ToolStripItemClickedEventArgs(item) });
        }

        /// <summary>A click on the header of the column showing the property; returns the column's sort mark.</summary>
        public SortOrder ClickHeader(Property property)
        {
            var column = TreeView.ColumnModel.Single(c => c.ID == (int)property);
            // IncrementSorting advances the column's sort state by one step; the returned mark is
            // read afterwards.
            TreeView.ColumnModel.IncrementSorting(column);
            return column.SortOrder;
        }

        public void Play()
        {
            // Start, then a short pump so the started state reaches the view before frames arrive.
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

        /// <summary>One batch as the device hands it over: frames in time order and the session's timing.</summary>
        public void Post(params CANDatagram[] frames)
        {
            // Each frame is wrapped with its own online timestamp for the time-sorted batch.
            Post(frames.Select(f => new TimeStampEntry(f.onlineTimestamp, new CanMonitoringFrame(f))));
        }

        public void Post(params LINDatagram[] frames)
        {
            Post(frames.Select(f => new TimeStampEntry(f.onlineTimestamp, new LinMonitoringFrame(f))));
        }

        public void Post(params FLXDatagram[] frames)
        {
            Post(frames.Select(f => new TimeStampEntry(f.onlineTimestamp, new FlxMonitoringFrame(f))));
        }

        private void Post(IEnumerable<TimeStampEntry> entries)
        {
            // All entries of one call form one batch, as a device would hand them over.
            var batch = new TimeSortedList();
            foreach (var entry in entries)
                batch.Add(entry);
            Control.MonitoringClient.OnNewMessages(batch,
                new MonitoringTimestampConversions(OnlineStart, OnlineStart, -1, new List<long>(), events));
        }

        /// <summary>Sends one batch through the monitoring client and waits until the live buffer holds it.</summary>
        public void Send(params CANDatagram[] frames)
        {
            SendAndWait(frames, Post, d => d.onlineTimestamp);
        }

        public void Send(params LINDatagram[] frames)
        {
            SendAndWait(frames, Post, d => d.onlineTimestamp);
        }

        private void SendAndWait<T>(T[] frames, Action<T[]> post, Func<T, double> onlineTimestamp) where T : struct
        {
            // The cast requires that the session's bus matches T, for example CANDatagram for a
            // CAN session.
            var buffer = (StaticBuffer<T>)Controller.DataProcessor.Buffer;
            // The count is capped at capacity. With capacity 100 and 98 frames held, sending 5
            // expects 100 rather than 103.
            int expected = Math.Min(buffer.Count + frames.Length, buffer.Capacity);
            post(frames);
            // Once the buffer is full, its count no longer changes, so the wait also looks for the
            // last frame's timestamp to be sure the new batch arrived.
            double last = onlineTimestamp(frames[frames.Length - 1]);
            WaitUntil(() =>
            {
                lock (buffer.SyncRoot)
                    return buffer.Count == expected && buffer.Items.Take(buffer.Count).Any(d => onlineTimestamp(d) == last);
            });
            // After the buffer holds the batch, pumping lets the view take the new rows.
            Pump(20);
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
            // Null cell values become empty strings, so Trim never fails.
            return Lines().Select(l => l.Values.Select(v => (v ?? "").Trim()).ToArray()).ToList();
        }

        /// <summary>All rows of the current view with the values of the given columns, or of <see cref="Columns"/>.</summary>
        public List<ILineData> Lines(params Property[] columns)
        {
            var kernel = Kernel;
            // The lock keeps Count and the fetched lines from the same state of the view.
            lock (kernel.SyncRoot)
            {
                int count = kernel.Count;
                // GetLineData takes an inclusive range 0 to count-1, so an empty view is answered
                // here instead of asking for 0 to -1.
                if (count == 0)
                    return new List<ILineData>();
                return kernel.GetLineData(0, count - 1, (columns.Length > 0 ? columns : Columns).Select(p => (int)p).ToList());
            }
        }

        public List<string> Column(Property property)
        {
            // The property must be one of Columns. Otherwise IndexOf returns -1 and r[-1] throws
            // IndexOutOfRangeException.
            int index = Array.IndexOf(Columns, property);
            return Rows().Select(r => r[index]).ToList();
        }

        public void WaitForRows(int count)
        {
            // Polls every 10 ms while pumping messages, and fails after 5 s with the row count
            // last seen.
            var watch = Stopwatch.StartNew();
            while (Kernel.Count != count)
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out at " + Kernel.Count + " rows");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // This has the same 5 s limit as WaitForRows but takes any condition; SendAndWait uses
            // it with the buffer check.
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
            // Runs the message loop for at least the given time, in 10 ms sleeps.
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>A file of samples/ at the repository root (one level above this source file).</summary>
        public static string Sample(string bus, string file)
        {
            // The path is built from this source file's location, not the output directory, so
            // samples are found from the source tree.
            return Path.Combine(SourceDirectory(), "..", "samples", bus, file);
        }

        private static string SourceDirectory([CallerFilePath] string source = "")
        {
            // With CallerFilePath, the empty default is replaced by the calling source file's full
            // path.
            return Path.GetDirectoryName(source);
        }

        /// <summary>A new file name in a directory of its own under the temp directory.</summary>
        public static string TempFile(string name)
        {
            // The "N" format gives 32 hex digits without dashes; a fresh directory per call keeps
            // files of different tests apart.
            var dir = Path.Combine(Path.GetTempPath(), "Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>The host's default view: free view, tail scrolling, the columns (80 wide or as given),
        /// the given sub view; what is set as default is kept.</summary>
        public class Defaults : IDefaultSettings
        {
            /// <summary>
            /// These are the columns of the default view, and the order ControlSession.Columns
            /// reports them in.
            /// </summary>
            public readonly Property[] Columns;
            /// <summary>
            /// Every settings object the control passes to SetDefaultSettings is appended here, in
            /// call order.
            /// </summary>
            public readonly List<ViewSettings> Set = new List<ViewSettings>();
            /// <summary>
            /// When given, this array is read by the same index as Columns and needs an entry for
            /// each column.
            /// </summary>
            private readonly int[] widths;
            private readonly KernelSubViewMode? subView;

            public Defaults(Property[] columns, int[] widths = null, KernelSubViewMode? subView = null)
            {
                Columns = columns;
                this.widths = widths;
                this.subView = subView;
            }

            public ViewSettings DefaultSettings
            {
                get
                {
                    // Each read builds a new settings object, with every column unsorted and
                    // marked configured.
                    return new ViewSettings
                    {
                        Version = 1,
                        ViewMode = KernelViewMode.FreeView,
                        SubViewMode = subView,
                        ScrollMode = VirtualTreeListView.ScrollMode.Tail,
                        ConfiguredColumns = Columns.Select((p, i) => new ExternalColumnSettings
                        {
                            ID = p.ToString(),
                            SortOrder = SortOrder.None,
                            Width = widths == null ? 80 : widths[i],
                            IsConfigured = true
                        }).ToList()
                    };
                }
            }

            public void SetDefaultSettings(ViewSettings defaultSettings)
            {
                Set.Add(defaultSettings);
            }
        }
    }
}
