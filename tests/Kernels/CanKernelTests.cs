using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using Xunit;

namespace Tests.Kernels
{
    /// <summary>
    /// The CAN views as the control joins them: the subsystem builder's processor fills the ring
    /// buffer, the monitor controller creates the kernels through the kernel builder, and the rows
    /// are read from the kernel like the list view reads them.
    /// </summary>
    public class CanKernelTests : IDisposable
    {
        // EngineData, Chassis, BatteryData in samples/can/config.xml.
        static readonly uint[] Ids = { 0x100, 0x200, 0x300 };
        static readonly string[] Names = { "EngineData", "Chassis", "BatteryData" };

        readonly ISubSystemBuilder builder;
        readonly MonitorController controller;
        readonly DataProcessor<CANDatagram> processor;
        readonly SemaphoreSlim batches = new SemaphoreSlim(0);
        int frames;

        public CanKernelTests()
        {
            ControlSession.RegisterServices();
            var config = BusConfiguration.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "can", "config.xml"));
            var provider = new ServiceProvider();
            builder = SubSystemBuilderFactoryMethod.CreateSubSystemBuilder(BusType.CAN, 6, provider, config, false);
            controller = new MonitorController(builder, true, provider, null, false, () => null);
            processor = (DataProcessor<CANDatagram>)builder.DataProcessor;
            processor.NewMessages += (s, e) => batches.Release();
        }

        public void Dispose()
        {
            controller.Dispose();
        }

        IKernel Kernel { get { return controller.Kernel; } }

        /// <summary>
        /// Frame n: identifier Ids[n % 3] unless given, DLC (n * 5) % 9, online time n / 10.
        /// </summary>
        static CANDatagram Frame(int n, uint? id = null, Direction direction = Direction.RX)
        {
            byte dlc = (byte)(n * 5 % 9);
            return new CANDatagram
            {
                id = id ?? Ids[n % 3], idFormat = IdFormat.Standard, direction = direction, dataLengthCode = dlc,
                rawBytes = new byte[dlc], onlineTimestamp = n / 10.0, applicationTimestamp = n / 10.0, frameType = CANFrameType.CAN_DATA
            };
        }

        static string Time(CANDatagram d)
        {
            return string.Format("{0:0.000000}", d.onlineTimestamp);
        }

        /// <summary>
        /// Hands the frames to the processor in one batch, as the monitoring client does, and waits
        /// until its consumer thread has put them into the buffer.
        /// </summary>
        void Feed(IEnumerable<CANDatagram> datagrams)
        {
            var batch = datagrams.ToArray();
            processor.OnNewMessages(batch, batch.Length);
            Assert.True(batches.Wait(5000));
            frames += batch.Length;
        }

        void Feed(int count)
        {
            Feed(Enumerable.Range(frames, count).Select(n => Frame(n)));
        }

        List<ILineData> Rows(params Property[] properties)
        {
            lock (Kernel.SyncRoot)
                return Kernel.GetLineData(0, Kernel.Count - 1, properties.Select(p => (int)p).ToList());
        }

        List<string> Column(Property property)
        {
            return Rows(property).Select(l => l[0]).ToList();
        }

        /// <summary>
        /// Rows come in time order whether the view was made before the frames (the buffer's add
        /// events) or after (the kernel builder's range over the buffer).
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FreeViewRowsComeInTimeOrder(bool viewBeforeFrames)
        {
            var sent = Enumerable.Range(0, 5).Select(n => Frame(n)).ToArray();
            if (viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.FreeView);
            Feed(sent.Take(3));
            Feed(sent.Skip(3));
            if (!viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.FreeView);

            Assert.Equal(5, Kernel.Count);
            Assert.Equal(sent.Select(Time), Column(Property.OnlineTimestamp));
            Assert.Equal(sent.Select(d => string.Format("0x{0:x3}", d.id)), Column(Property.Id));
        }

        /// <summary>
        /// Expanding a frame shows the signals its message has in the configuration.
        /// </summary>
        [Fact]
        public void FreeViewExpandsAFrameIntoItsSignals()
        {
            controller.SwitchKernel(KernelViewMode.FreeView);
            Feed(3);

            Kernel.Expand(1);

            var rows = Rows(Property.Name);
            Assert.Equal(3 + 3, Kernel.Count);
            Assert.Equal(new[] { "EngineData", "Chassis", "VehicleSpeed", "WheelAngle", "Odometer", "BatteryData" }, rows.Select(l => l[0]));
            Assert.Equal(new[] { 0, 0, 1, 1, 1, 0 }, rows.Select(l => l.Level));
            Kernel.Collapse(1);
            Assert.Equal(3, Kernel.Count);
        }

        /// <summary>
        /// A header click cycles a column ascending, descending and back to time order; other
        /// rows keep their time order among equal keys.
        /// </summary>
        [Theory]
        [InlineData(Property.DataLengthCode)]
        [InlineData(Property.Name)]
        [InlineData(Property.Identifier)]
        public void FreeViewFollowsTheSortCycleOfAColumn(Property column)
        {
            controller.SwitchKernel(KernelViewMode.FreeView);
            var sent = Enumerable.Range(0, 6).Select(n => Frame(n, direction: n == 4 ? Direction.TX : Direction.RX)).ToArray();
            Feed(sent);
            Func<CANDatagram, IComparable> key;
            if (column == Property.DataLengthCode)
                key = d => d.dataLengthCode;
            else if (column == Property.Name)
                key = d => Names[Array.IndexOf(Ids, d.id)];
            else
                key = d => new CAN_Identifier(ref d);
            var ascending = sent.OrderBy(key, Comparer<IComparable>.Create((a, b) => a.CompareTo(b))).Select(Time).ToList();

            Kernel.IncrementSorting((int)column);
            Assert.Equal(SortOrder.Ascending, Kernel.QuerySortOrder((int)column));
            Assert.Equal(ascending, Column(Property.OnlineTimestamp));

            Kernel.IncrementSorting((int)column);
            Assert.Equal(SortOrder.Descending, Kernel.QuerySortOrder((int)column));
            Assert.Equal(SortKeys(sent, key).Reverse(), Rows(Property.OnlineTimestamp).Select(l => Key(sent, key, l[0])));

            Kernel.IncrementSorting((int)column);
            Assert.Equal(SortOrder.None, Kernel.QuerySortOrder((int)column));
            Assert.Equal(sent.Select(Time), Column(Property.OnlineTimestamp));

            // Sorted again, a frame arriving in the full ring takes the oldest one's place and
            // finds its row by the key.
            Kernel.IncrementSorting((int)column);
            Feed(new[] { Frame(6) });
            var all = sent.Skip(1).Concat(new[] { Frame(6) }).ToArray();
            Assert.Equal(SortKeys(all, key), Rows(Property.OnlineTimestamp).Select(l => Key(all, key, l[0])));
        }

        static IEnumerable<IComparable> SortKeys(CANDatagram[] sent, Func<CANDatagram, IComparable> key)
        {
            return sent.Select(key).OrderBy(k => k, Comparer<IComparable>.Create((a, b) => a.CompareTo(b)));
        }

        static IComparable Key(CANDatagram[] sent, Func<CANDatagram, IComparable> key, string time)
        {
            return key(sent.Single(d => Time(d) == time));
        }

        /// <summary>
        /// The static view keeps one row per identifier showing its latest frame, also once the
        /// identifier's older frames are overwritten in the ring.
        /// </summary>
        [Theory]
        [InlineData(true, 5)]
        [InlineData(false, 5)]
        [InlineData(true, 8)]
        [InlineData(false, 8)]
        public void StaticViewKeepsTheLatestFrameOfEachIdentifier(bool viewBeforeFrames, int count)
        {
            if (viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.StaticView);
            Feed(count);
            if (!viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.StaticView);

            var expected = Enumerable.Range(0, count).Select(n => Frame(n)).GroupBy(d => d.id).Select(g => g.Last()).OrderBy(d => d.onlineTimestamp);
            Assert.Equal(3, Kernel.Count);
            Assert.Equal(expected.Select(Time), Column(Property.OnlineTimestamp));
            Assert.Equal(expected.Select(d => Names[Array.IndexOf(Ids, d.id)]), Column(Property.Name));
        }

        /// <summary>
        /// An identifier whose only frame leaves the ring leaves the static view.
        /// </summary>
        [Fact]
        public void StaticViewDropsAnIdentifierWhoseFramesAreOverwritten()
        {
            controller.SwitchKernel(KernelViewMode.StaticView);
            Feed(new[] { Frame(0, 0x123) });
            Feed(6);

            Assert.Equal(3, Kernel.Count);
            Assert.DoesNotContain("0x123", Column(Property.Id));
        }

        /// <summary>
        /// The hierarchical view shows one group row per identifier in identifier order; expanding
        /// a group shows its frames in time order beneath it.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HierarchicalViewGroupsByIdentifier(bool viewBeforeFrames)
        {
            var sent = Enumerable.Range(0, 6).Select(n => Frame(n, n == 1 ? 0x300 : Ids[n % 3], n == 3 ? Direction.TX : Direction.RX)).ToArray();
            if (viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.HierarchicalByIdView);
            Feed(sent);
            if (!viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.HierarchicalByIdView);

            var groups = sent.GroupBy(d => new CAN_Identifier(ref d)).OrderBy(g => g.Key).ToList();
            Assert.Equal(groups.Count, Kernel.Count);
            Assert.Equal(groups.Select(g => g.Key.ToString()), Column(Property.Identifier));

            int last = groups.Count - 1;
            Kernel.Expand(last);

            var rows = Rows(Property.Identifier, Property.OnlineTimestamp);
            Assert.Equal(groups.Count + groups[last].Count(), Kernel.Count);
            Assert.Equal(groups[last].Select(Time), rows.Skip(last + 1).Select(l => l[1]));
            Assert.All(rows.Skip(last + 1), l => Assert.Equal(1, l.Level));

            Kernel.Collapse(last);
            Assert.Equal(groups.Count, Kernel.Count);
        }

        /// <summary>
        /// An expanded group follows the ring: a new frame of its identifier shows beneath it, an
        /// overwritten one goes, and a group whose frames are all overwritten goes.
        /// </summary>
        [Fact]
        public void HierarchicalGroupsFollowTheRing()
        {
            controller.SwitchKernel(KernelViewMode.HierarchicalByIdView);
            Feed(new[] { Frame(0, 0x123) });
            Feed(5);
            // Groups 0x100 (frame 3), 0x123 (0), 0x200 (1, 4), 0x300 (2, 5).
            Kernel.Expand(2);
            Assert.Equal(4 + 2, Kernel.Count);

            Feed(3);

            // Frames 3 to 8 are left: 0x100 (3, 6), 0x200 (4, 7), 0x300 (5, 8).
            var rows = Rows(Property.Identifier, Property.OnlineTimestamp);
            Assert.Equal(3 + 2, Kernel.Count);
            Assert.Equal(new[] { Frame(4), Frame(7) }.Select(Time), rows.Skip(2).Take(2).Select(l => l[1]));
            Assert.Equal(new[] { "0x100", "0x200", "0x300" }, rows.Where(l => l.Level == 0).Select(l => l[0].Substring(0, 5)));
        }

        /// <summary>
        /// The Identifier column orders the groups both ways, also for groups that come later;
        /// another column sorts the frames inside each group.
        /// </summary>
        [Fact]
        public void HierarchicalViewSortsGroupsAndFramesApart()
        {
            controller.SwitchKernel(KernelViewMode.HierarchicalByIdView);
            Feed(new[] { Frame(0, 0x200), Frame(1, 0x200), Frame(2, 0x100) });
            Kernel.IncrementSorting((int)Property.Identifier);
            Feed(new[] { Frame(3, 0x300), Frame(4, 0x200) });
            Assert.Equal(new[] { "0x300", "0x200", "0x100" }, Column(Property.Identifier).Select(t => t.Substring(0, 5)));

            Kernel.Expand(1);
            Kernel.IncrementSorting((int)Property.OnlineTimestamp);
            Kernel.IncrementSorting((int)Property.OnlineTimestamp);
            Assert.Equal(new[] { Frame(4), Frame(1), Frame(0) }.Select(Time), Rows(Property.OnlineTimestamp).Skip(2).Take(3).Select(l => l[0]));
        }

        /// <summary>
        /// Sorting the Identifier column to an order shows and reports that order, whichever order
        /// the groups had.
        /// </summary>
        [Fact]
        public void HierarchicalViewSortsGroupsToTheRequestedOrder()
        {
            controller.SwitchKernel(KernelViewMode.HierarchicalByIdView);
            Feed(3);
            var view = (CANHierarchicalByIDView<CANDatagramDecoder>)Kernel;
            foreach (var order in new[] { SortOrder.Ascending, SortOrder.Descending, SortOrder.Descending, SortOrder.Ascending })
            {
                view.SortBy((int)Property.Identifier, order);
                Assert.Equal(order, Kernel.QuerySortOrder((int)Property.Identifier));
                var ids = order == SortOrder.Ascending ? new[] { "0x100", "0x200", "0x300" } : new[] { "0x300", "0x200", "0x100" };
                Assert.Equal(ids, Column(Property.Identifier).Select(t => t.Substring(0, 5)));
            }
        }

        /// <summary>
        /// A view made over a buffer swapped in sorts by that buffer's values, also where the ring
        /// it was taken from has moved on since.
        /// </summary>
        [Fact]
        public void AViewOverASwappedBufferSortsByItsValues()
        {
            controller.SwitchKernel(KernelViewMode.FreeView);
            Kernel.IncrementSorting((int)Property.DataLengthCode);
            Feed(6);
            var kernelBuilder = builder.CurrentKernelBuilder;
            var snapshot = (IBuffer)kernelBuilder.CurrentBuffer.Clone();
            Feed(3);
            kernelBuilder.SwapBuffer(snapshot);

            using (var view = kernelBuilder.CreateKernel(KernelViewMode.FreeView, 0, 5, false))
                Assert.Equal(new[] { "0", "1", "2", "5", "6", "7" }, view.GetLineData(0, 5, new List<int> { (int)Property.DataLengthCode }).Select(l => l[0]));
        }

        /// <summary>
        /// A static view sorted by a column keeps its rows in that order as frames replace the
        /// latest ones.
        /// </summary>
        [Fact]
        public void StaticViewKeepsItsSortingAsFramesArrive()
        {
            controller.SwitchKernel(KernelViewMode.StaticView);
            Kernel.IncrementSorting((int)Property.Name);
            Feed(8);

            Assert.Equal(Names.OrderBy(n => n, StringComparer.Ordinal), Column(Property.Name));
            Kernel.IncrementSorting((int)Property.Name);
            Feed(2);
            Assert.Equal(Names.OrderByDescending(n => n, StringComparer.Ordinal), Column(Property.Name));
            Assert.Equal(new[] { Frame(9), Frame(7), Frame(8) }.Select(Time), Column(Property.OnlineTimestamp));
        }

        /// <summary>
        /// Frozen, the view stays on a snapshot while frames keep coming into the live ring; on
        /// resuming it shows the live ring again.
        /// </summary>
        [Theory]
        [InlineData(KernelViewMode.FreeView)]
        [InlineData(KernelViewMode.StaticView)]
        [InlineData(KernelViewMode.HierarchicalByIdView)]
        public void AFrozenViewKeepsItsRowsUntilResumed(KernelViewMode mode)
        {
            controller.SwitchKernel(mode);
            controller.StartInternal();
            Feed(new[] { Frame(0), Frame(1) });
            var before = Column(Property.OnlineTimestamp);

            controller.PauseInternal();
            Feed(new[] { Frame(2), Frame(3) });
            Assert.Equal(before, Column(Property.OnlineTimestamp));

            controller.Start();
            Assert.Equal(MonitorState.Running, controller.MonitorState);
            Assert.Equal(mode == KernelViewMode.FreeView ? 4 : 3, Kernel.Count);
        }

        /// <summary>
        /// A full ring replaces its oldest entry: the free view holds the last frames, still in
        /// time order, whichever way the view was made.
        /// </summary>
        [Theory]
        [InlineData(true, 7)]
        [InlineData(true, 16)]
        [InlineData(false, 7)]
        [InlineData(false, 16)]
        public void RingReplacesTheOldestFrameWhenFull(bool viewBeforeFrames, int count)
        {
            if (viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.FreeView);
            Feed(4);
            Feed(count - 4);
            if (!viewBeforeFrames)
                controller.SwitchKernel(KernelViewMode.FreeView);

            Assert.Equal(6, builder.CurrentLiveBuffer.Count);
            Assert.Equal(Enumerable.Range(count - 6, 6).Select(n => Time(Frame(n))), Column(Property.OnlineTimestamp));
        }
    }
}
