/*
 * Tests FlexRay monitoring end to end through ControlSession. Each test calls Start with a sub
 * view, which creates, records and starts a session. It then posts datagrams built by Brake,
 * Steering and Unknown through Frame and waits for the top-level rows. After that it expands,
 * switches kernel or sub view, sorts, freezes, or saves and reloads, and compares names, levels
 * and Data cells read back. The shared time field gives a test's frames rising timestamps in build
 * order, and Dispose releases every session started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using Xunit;
using static Tests.ControlSession;

namespace Tests.Flx
{
    /// <summary>
    /// FlexRay monitoring through the control as the example host joins it: Configure for FlexRay
    /// with samples/flx/config.xml, frames into MonitoringClient, rows and their children read back
    /// from the control's kernel in each sub view.
    /// </summary>
    public class FlxTests : IDisposable
    {
        /// <summary>
        /// Name and Data index into this array: 1 is Property.Name and 4 is Property.RawBytes,
        /// whose cell holds a signal's value and unit; index 2, CycleCount, is read directly in the
        /// static view test.
        /// </summary>
        private static readonly Property[] Columns =
            { Property.Id, Property.Name, Property.CycleCount, Property.Channel, Property.RawBytes, Property.DataLengthCode };

        private const int Name = 1;
        private const int Data = 4;

        private readonly List<ControlSession> sessions = new List<ControlSession>();
        private ControlSession s;
        private double time;

        public void Dispose()
        {
            foreach (var session in sessions)
                session.Dispose();
        }

        [Fact]
        public void FrameSignalsShowsTheSignalsOfAllPDUsOfAFrame()
        {
            Start(KernelSubViewMode.FrameSignals);
            s.Post(Brake(0), Steering(1, 1), Unknown(2));
            s.WaitForRows(3);

            var rows = Rows();
            Assert.Equal(new[] { "BrakeFrame", "SteeringFrame", "---" }, rows.Select(r => r[Name]).ToArray());
            Assert.False(s.Lines()[2].IsExpandable);

            // The lower row is expanded first: expanding row 0 first would push SteeringFrame
            // below BrakeFrame's children, and index 1 would no longer point at it.
            s.Kernel.Expand(1);
            s.Kernel.Expand(0);
            var lines = s.Lines();
            Assert.Equal(new[] { "BrakeFrame", "BrakePressure", "BrakeLight", "WheelSpeedFL", "WheelSpeedFR",
                "SteeringFrame", "SteeringSelector", "SteeringAngle", "Rate", "---" }, lines.Select(l => l[Name]).ToArray());
            Assert.Equal(new[] { 0, 1, 1, 1, 1, 0, 1, 1, 1, 0 }, lines.Select(l => l.Level).ToArray());
            Assert.Equal(new[] { "50 bar", "1 , On", "50.12 km/h", "50.1 km/h" }, lines.Skip(1).Take(4).Select(Value).ToArray());
            // Steering(1, 1) is at step 0 with selector 1, so the angle is raw -110 and the
            // dynamic value 210, shown as -11 deg and 21 deg/s.
            Assert.Equal(new[] { "1", "-11 deg", "21 deg/s" }, lines.Skip(6).Take(3).Select(Value).ToArray());
        }

        [Fact]
        public void FramePDUsSignalsShowsPDUsWithTheirSignalsAndTheActiveMuxPart()
        {
            Start(KernelSubViewMode.FrameSubFramesSignals);
            s.Post(Brake(0), Steering(1, 2));
            s.WaitForRows(2);

            // A frame opens with all its levels: PDUs, their signals, the parts of a multiplexed PDU.
            s.Kernel.Expand(1);
            s.Kernel.Expand(0);
            var lines = s.Lines();
            Assert.Equal(new[] { "BrakeFrame", "BrakePdu", "BrakePressure", "BrakeLight", "WheelPdu", "WheelSpeedFL", "WheelSpeedFR",
                "SteeringFrame", "SteeringMux", "SteeringSelector", "SteeringStatic", "SteeringAngle", "SteeringTorque", "Torque" },
                lines.Select(l => l[Name]).ToArray());
            Assert.Equal(new[] { 0, 1, 2, 2, 1, 2, 2, 0, 1, 2, 2, 3, 2, 3 }, lines.Select(l => l.Level).ToArray());
            // Steering(1, 2) is step 0 with selector 2, so the torque is raw -250, shown as -2.5
            // Nm under SteeringTorque at level 3.
            Assert.Equal(new[] { "2", "-11 deg", "-2.5 Nm" }, new[] { Value(lines[9]), Value(lines[11]), Value(lines[13]) });
        }

        [Fact]
        public void PDUsSignalsShowsOneRowAPDUFilledFromTheFrames()
        {
            Start(KernelSubViewMode.SubFramesSignals);
            // Unknown(2) adds no PDU row, Steering(1, 1) adds three PDUs including its Rate part,
            // and Steering(3, 7) adds only its Mux and Static PDUs, giving the seven rows awaited.
            s.Post(Brake(0), Steering(1, 1), Unknown(2), Steering(3, 7));
            s.WaitForRows(7);

            var rows = Rows();
            Assert.Equal(new[] { "BrakePdu", "WheelPdu", "SteeringMux", "SteeringStatic", "SteeringRate", "SteeringMux", "SteeringStatic" },
                rows.Select(r => r[Name]).ToArray());

            s.Kernel.Expand(4);
            s.Kernel.Expand(0);
            var lines = s.Lines();
            Assert.Equal(new[] { "BrakePdu", "BrakePressure", "BrakeLight", "WheelPdu", "SteeringMux", "SteeringStatic", "SteeringRate", "Rate" },
                lines.Take(8).Select(l => l[Name]).ToArray());
            Assert.Equal("21 deg/s", Value(lines[7]));
        }

        [Fact]
        public void MultiplexedPDUDecodesItsStaticPartAndTheDynamicPartTheSelectorChooses()
        {
            Start(KernelSubViewMode.FrameSignals);
            // Cycles 1, 3, 5 give steps 0, 1, 2 and angles -11, -9 and -7 deg; selector 2 at step
            // 1 gives raw -250 + 25 = -225, shown as -2.25 Nm, and selector 7 gives no dynamic
            // signal line.
            s.Post(Steering(1, 1), Steering(3, 2), Steering(5, 7));
            s.WaitForRows(3);

            s.Kernel.Expand(2);
            s.Kernel.Expand(1);
            s.Kernel.Expand(0);
            var lines = s.Lines();
            Assert.Equal(new[] { "SteeringFrame", "SteeringSelector", "SteeringAngle", "Rate",
                "SteeringFrame", "SteeringSelector", "SteeringAngle", "Torque",
                "SteeringFrame", "SteeringSelector", "SteeringAngle" }, lines.Select(l => l[Name]).ToArray());
            Assert.Equal(new[] { "1", "-11 deg", "21 deg/s", "2", "-9 deg", "-2.25 Nm", "7", "-7 deg" },
                lines.Where(l => l.Level == 1).Select(Value).ToArray());
        }

        [Fact]
        public void RepetitionScheduledFramesShareOneStaticRow()
        {
            Start(KernelSubViewMode.FrameSignals);
            s.Post(Brake(0), Steering(1, 1), Unknown(2), Brake(2), Steering(3, 2), Unknown(4), Steering(5, 1));
            s.WaitForRows(7);

            s.Controller.SwitchKernel(KernelViewMode.StaticView);
            var rows = Rows();
            // One row an identifier with its latest frame, oldest first.
            Assert.Equal(new[] { "---", "BrakeFrame", "---", "SteeringFrame" }, rows.Select(r => r[Name]).ToArray());
            // Column 2 is CycleCount of the latest frame: Brake(0) and Brake(2) share one row
            // showing 2, the Steering cycles 1, 3, 5 share one showing 5, while the two Unknown
            // frames of cycles 2 and 4 each keep their own row.
            Assert.Equal(new[] { "2", "2", "4", "5" }, rows.Select(r => r[2]).ToArray());
            // The identifier is the slot in hex, then 0/1 or 1/2 for the repeating Brake and
            // Steering frames or the cycle itself for Unknown, then the channel.
            Assert.Equal(new[] { "0x021 2 flxChannelA", "0x005 0/1 flxChannelA", "0x021 4 flxChannelA", "0x00a 1/2 flxChannelA" },
                s.Lines(Property.Identifier).Select(l => l[0]).ToArray());
        }

        [Fact]
        public void HierarchicalViewGroupsThePDUsOfRepeatedFramesByIdentifier()
        {
            Start(KernelSubViewMode.SubFramesSignals);
            // Three Steering frames of three PDUs each give the nine rows; the two with selector 1
            // share one dynamic group and the one with selector 2 has its own.
            s.Post(Steering(1, 1), Steering(3, 2), Steering(5, 1));
            s.WaitForRows(9);

            s.Controller.SwitchKernel(KernelViewMode.HierarchicalByIdView);
            Assert.Equal(new[] { "0x00a 1/2 flxChannelA Mux 0", "0x00a 1/2 flxChannelA MuxStatic 0",
                "0x00a 1/2 flxChannelA Dynamic 0.0", "0x00a 1/2 flxChannelA Dynamic 0.1" }, s.Lines(Property.Identifier).Select(l => l[0]).ToArray());
            // SortBy is reached through the concrete view type; the last ascending call restores
            // the order, so Expand(2) opens the first dynamic group.
            var groups = (FLX_PDUHierarchicalByIDView<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>)s.Kernel;
            groups.SortBy((int)Property.Identifier, SortOrder.Ascending);
            Assert.Equal("0x00a 1/2 flxChannelA Mux 0", s.Lines(Property.Identifier)[0][0]);
            groups.SortBy((int)Property.Identifier, SortOrder.Descending);
            Assert.Equal(SortOrder.Descending, s.Kernel.QuerySortOrder((int)Property.Identifier));
            groups.SortBy((int)Property.Identifier, SortOrder.Ascending);

            s.Kernel.Expand(2);
            var lines = s.Lines(Property.Identifier, Property.Name, Property.CycleCount);
            // The group line has an empty name, and its two children are the Rate parts of cycles
            // 1 and 5.
            Assert.Equal(new[] { "", "SteeringRate", "SteeringRate" }, lines.Skip(2).Take(3).Select(l => l[1]).ToArray());
            Assert.Equal(new[] { "1", "5" }, lines.Skip(3).Take(2).Select(l => l[2]).ToArray());
        }

        [Fact]
        public void FreezeKeepsFramesAndPDUsAndPlayShowsWhatCameMeanwhile()
        {
            Start(KernelSubViewMode.SubFramesSignals);
            s.Post(Brake(0));
            s.WaitForRows(2);

            // Frozen, the view keeps its rows while the new frame still reaches the processor's
            // buffer.
            s.Control.ExternalStateChanged(MonitorState.Frozen);
            s.Post(Steering(1, 1));
            var watch = Stopwatch.StartNew();
            // The loop waits up to 5 seconds in 10 ms pumps until the buffer holds both frames,
            // and the further 300 ms give the view time in which a change would show.
            while (s.Controller.DataProcessor.Buffer.Count < 2 && watch.ElapsedMilliseconds < 5000)
                Pump(10);
            Pump(300);
            Assert.Equal(new[] { "BrakePdu", "WheelPdu" }, Rows().Select(r => r[Name]).ToArray());
            // Switching the sub view while frozen still shows only the data from before the
            // freeze.
            s.Controller.SwitchSubView(KernelSubViewMode.FrameSignals);
            Assert.Equal(new[] { "BrakeFrame" }, Rows().Select(r => r[Name]).ToArray());

            s.Control.ExternalStateChanged(MonitorState.Running);
            Assert.Equal(new[] { "BrakeFrame", "SteeringFrame" }, Rows().Select(r => r[Name]).ToArray());
            s.Controller.SwitchSubView(KernelSubViewMode.SubFramesSignals);
            Assert.Equal(5, Rows().Count);
        }

        [Fact]
        public void SortingByNameInThePDUView()
        {
            Start(KernelSubViewMode.SubFramesSignals);
            s.Post(Brake(0), Steering(1, 1));
            s.WaitForRows(5);

            s.Kernel.IncrementSorting((int)Property.Name);
            Assert.Equal(new[] { "BrakePdu", "SteeringMux", "SteeringRate", "SteeringStatic", "WheelPdu" }, Rows().Select(r => r[Name]).ToArray());
            s.Kernel.IncrementSorting((int)Property.Name);
            Assert.Equal(new[] { "WheelPdu", "SteeringStatic", "SteeringRate", "SteeringMux", "BrakePdu" }, Rows().Select(r => r[Name]).ToArray());
        }

        [Theory]
        [InlineData(".csv")]
        [InlineData(".asc")]
        public void SavedFramesLoadBackAndTheirPDUsAreRebuilt(string extension)
        {
            // A unique name in the temp folder keeps runs apart, and the finally block deletes the
            // file whatever the outcome.
            var file = Path.Combine(Path.GetTempPath(), "flxtests-" + Guid.NewGuid().ToString("N") + extension);
            try
            {
                Start(KernelSubViewMode.FrameSignals);
                s.Post(Brake(0), Steering(1, 2), Unknown(2));
                s.WaitForRows(3);
                var saved = Rows();
                s.Control.SaveData(file);
                // The saved file holds one line starting with frame for each posted frame, Unknown
                // included.
                Assert.Equal(3, File.ReadLines(file).Count(l => l.StartsWith("frame")));

                // A second Start gives a fresh session, so the rows come only from the loaded
                // file; Steering(1, 2) comes back as Mux, Static and Torque PDUs.
                Start(KernelSubViewMode.SubFramesSignals);
                s.Control.LoadData(file, 0);
                Assert.Equal(new[] { "BrakePdu", "WheelPdu", "SteeringMux", "SteeringStatic", "SteeringTorque" }, Rows().Select(r => r[Name]).ToArray());

                s.Controller.SwitchSubView(KernelSubViewMode.FrameSignals);
                Assert.Equal(saved.Select(r => string.Join("|", r)), Rows().Select(r => string.Join("|", r)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        private void Start(KernelSubViewMode subView)
        {
            s = new ControlSession(Configuration(BusType.FlexRay, 100), new ControlSession.Defaults(Columns, subView: subView));
            sessions.Add(s);
            s.Controller.Start();
        }

        /// <summary>BrakeFrame: BrakePressure 50 bar, BrakeLight on, wheel speeds 50.12 and 50.1 km/h.</summary>
        private FLXDatagram Brake(byte cycle)
        {
            return Frame(5, cycle, 0xF4, 0x01, 0x01, 0x00, 0x13, 0x94, 0x13, 0x92);
        }

        /// <summary>SteeringFrame: the selector, SteeringAngle -11 deg - 2 deg a step, then Rate 21 deg/s or Torque -2.5 Nm + 0.25 a step.</summary>
        private FLXDatagram Steering(byte cycle, byte selector)
        {
            // cycle / 2 counts steps, so cycles 0 and 1 share step 0; each 16-bit value is split
            // into data bytes low byte first.
            int step = cycle / 2;
            short angle = (short)(-110 + 20 * step);
            short dynamic = (short)(selector == 1 ? 210 : -250 + 25 * step);
            return Frame(10, cycle, selector, (byte)angle, (byte)(angle >> 8), (byte)dynamic, (byte)(dynamic >> 8), 0, 0, 0);
        }

        private FLXDatagram Unknown(byte cycle)
        {
            return Frame(33, cycle, 0xDE, 0xAD, 0xBE, 0xEF);
        }

        private FLXDatagram Frame(ushort slot, byte cycle, params byte[] data)
        {
            // Each frame is one hundredth of a second after the one built before it, so timestamps
            // rise in build order; the length code is the number of data bytes.
            time += 0.01;
            return new FLXDatagram
            {
                id = slot,
                channel = FLXChannel.flxChannelA,
                cycleCount = cycle,
                direction = Direction.RX,
                dataLengthCode = (byte)data.Length,
                onlineTimestamp = time,
                applicationTimestamp = time,
                messageStatusSupported = true,
                messageStatus = FLXMessageStatus.Active,
                rawBytes = data
            };
        }

        /// <summary>A signal's value and unit as shown in the Data column.</summary>
        private static string Value(ILineData line)
        {
            return line[Data].Trim();
        }

        private List<string[]> Rows()
        {
            // Only level 0 lines are kept, so expanded children never appear among the rows.
            return s.Lines().Where(l => l.Level == 0).Select(l => l.Values).ToList();
        }
    }
}
