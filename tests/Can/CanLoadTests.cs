/*
 * Drives a CAN monitoring control through ControlSession to check LoadData. A loaded file replaces
 * the frames already recorded, and a buffer smaller than the file keeps its newest frames. The
 * tree view opens at its first row when the file fits the window and at its newest row when it
 * does not. A file that fails to load is reported as a file error on standard error, and the rows
 * shown stay as they were. The direct LogFileLoader checks show that the missing-file code is the
 * same for all three datagram types.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Control;
using torneTec.BusNavigator.MonitoringControl.Loader;
using Xunit;

namespace Tests.Can
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests never run alongside
    /// each other or the other tests of the "Can" collection.
    /// </summary>
    [Collection("Can")]
    public class CanLoadTests
    {
        [Fact]
        public void LoadDataReplacesTheBufferAndShowsItInTheCurrentView()
        {
            using (var s = ControlSession.Can(100))
            {
                s.Play();
                s.Send(s.Frame(0x555, 1));
                s.Stop();
                // The latest view is chosen before loading, so the check sees the load land in a
                // view that is already shown.
                s.ChooseView("latestViewMenuItem");

                s.Control.LoadData(ControlSession.Sample("can", "traffic.csv"), -1);

                // 0x100, 0x200, 0x300, the J1939 frame, 0x123, an error and a bus status frame.
                Assert.Equal(new[] { "<error frame>", "<bus status>", "---", "CruiseControlVehicleSpeed", "BatteryData", "Chassis", "EngineData" },
                    s.Column(Property.Name));
                // The free view lists every frame. Its 46 rows are the sample file's frames, with
                // the 0x555 frame sent before the load no longer among them.
                s.ChooseView("freeViewMenuItem");
                Assert.Equal(46, s.Kernel.Count);
                // Row 0 is the oldest frame of the file and row 45 the newest; its 1.900000 is
                // also the last of the ten timestamps the next test keeps.
                Assert.Equal("80 0c 64 02 d8 0f 00 00", s.Rows()[0][3]);
                Assert.Equal("1.900000", s.Rows()[45][4]);
            }
        }

        [Fact]
        public void LoadingIntoASmallBufferKeepsTheNewestFramesAndGoesOnAfterThem()
        {
            using (var s = ControlSession.Can(10))
            {
                // A buffer of 10 takes the file's 46 frames and keeps only the newest ten, so the
                // list starts at 1.500000 and not at the file's first time.
                s.Control.LoadData(ControlSession.Sample("can", "traffic.csv"), -1);
                Assert.Equal(new[] { "1.500000", "1.550000", "1.570000", "1.600000", "1.620000", "1.700000", "1.800000", "1.800000", "1.820000", "1.900000" },
                    s.Column(Property.OnlineTimestamp));

                // Monitoring started over a loaded buffer goes on after the newest frame.
                var buffer = (torneTec.BusNavigator.BusMonitoringControl.Data.StaticBuffer<torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram>)s.Controller.DataProcessor.Buffer;
                // Adding an eleventh frame to the full buffer of ten drops the oldest one.
                // 1.500000 leaves, 1.550000 moves to row 0, and the new frame at 5.000000 lands in
                // row 9, after 1.900000.
                var frame = s.Frame(0x555, 9);
                frame.onlineTimestamp = 5;
                buffer.Add(frame);
                Assert.Equal("1.550000", s.Column(Property.OnlineTimestamp)[0]);
                Assert.Equal("5.000000", s.Column(Property.OnlineTimestamp)[9]);
            }
        }

        [Fact]
        public void InTailModeAFileThatFitsTheWindowShowsItsFirstFrameAndALongerOneItsNewest()
        {
            string file = ControlSession.TempFile("twelve.csv");
            // Twelve frames with id 256 (0x100) at 1.0 to 12.0 seconds, each with one data byte
            // written as two hex digits, for example "0c" for i = 12.
            File.WriteAllLines(file, new[] { "bus,CAN", "section,1" }.Concat(Enumerable.Range(1, 12).Select(i =>
                string.Format("frame,{0}.0,{0}.0,0,256,Standard,RX,0,0,CAN_DATA,1,1,0{1:x}", i, i % 16))));
            var form = new Form { ClientSize = new Size(1280, 720) };
            var control = new BusMonitoringControl { Dock = DockStyle.Fill };
            // The form stays hidden during the first load. The test expects its 1280x720 client
            // area to fit twelve rows, so the view must stay at its top (offset 0).
            using (var s = new ControlSession(ControlSession.Configuration(BusType.CAN, 1000), new ControlSession.Defaults(ControlSession.CanColumns), show: false, form: form, control: control))
            {
                s.Control.LoadData(file, -1);
                ControlSession.Pump(50);
                Assert.Equal(12, s.Kernel.Count);
                Assert.Equal(0, s.TreeView.VerticalOffset);

                // The 46-frame sample does not fit. Once the form is shown, the view must sit at
                // its scroll maximum, and a maximum above zero proves that it actually scrolled.
                s.Control.LoadData(ControlSession.Sample("can", "traffic.csv"), -1);
                form.Show();
                ControlSession.Pump(50);
                Assert.Equal(s.TreeView.VerticalScrollMaximum, s.TreeView.VerticalOffset);
                Assert.True(s.TreeView.VerticalOffset > 0);

                // Switching to the latest view and back must leave the view at the newest row.
                s.ChooseView("latestViewMenuItem");
                s.ChooseView("freeViewMenuItem");
                ControlSession.Pump(50);
                Assert.Equal(s.TreeView.VerticalScrollMaximum, s.TreeView.VerticalOffset);
            }
        }

        [Fact]
        public void AMissingFileIsReportedAsMissingForEveryBus()
        {
            // Nothing writes this path, so each loader meets a file that does not exist, and all
            // three must throw code 1106.
            string file = ControlSession.TempFile("missing.csv");
            Assert.Equal(1106, Assert.Throws<LogFileException>(() => new LogFileLoader<CANDatagram>().ParseLogFile(file)).ErrorCode);
            Assert.Equal(1106, Assert.Throws<LogFileException>(() => new LogFileLoader<LINDatagram>().ParseLogFile(file)).ErrorCode);
            Assert.Equal(1106, Assert.Throws<LogFileException>(() => new LogFileLoader<FLXDatagram>().ParseLogFile(file)).ErrorCode);
        }

        [Theory]
        [InlineData("missing", 1106)]
        [InlineData("lin", 2013)]
        [InlineData("unreadable line", 2013)]
        [InlineData("length", 2011)]
        public void AFileThatCannotBeLoadedIsReportedAndChangesNothing(string kind, int code)
        {
            // For the "missing" case no branch writes the file, so LoadData meets a path that does
            // not exist.
            string file = ControlSession.TempFile("load.csv");
            switch (kind)
            {
                case "lin":
                    // A file whose bus line says LIN, loaded into a CAN control.
                    File.WriteAllText(file, "bus,LIN\nsection,1\n");
                    break;
                case "unreadable line":
                    // The first frame is well formed. The second has "zero" where a number belongs
                    // and stops after the id, yet the load must still fail as a whole and keep
                    // nothing from the first frame.
                    File.WriteAllText(file, "bus,CAN\nsection,1\nframe,0.1,0.1,0,256,Standard,RX,0,0,CAN_DATA,2,2,80 0C\nframe,0.2,0.2,zero,256\n");
                    break;
                case "length":
                    // The byte count field says 3, but only the two bytes 80 0C follow, which
                    // gives its own code.
                    File.WriteAllText(file, "bus,CAN\nsection,1\nframe,0.1,0.1,0,256,Standard,RX,0,0,CAN_DATA,2,3,80 0C\n");
                    break;
            }
            using (var s = ControlSession.Can(100))
            {
                s.Play();
                s.Send(s.Frame(0x100, 1), s.Frame(0x200, 2));
                s.Stop();
                // Snapshot of the two recorded rows, compared again after the failed load.
                var before = s.Rows();

                // The expected report is a line on standard error, so Console.Error is swapped for
                // a StringWriter to capture it. The finally block puts the stream back even if
                // LoadData throws.
                var errors = new StringWriter();
                var stderr = Console.Error;
                Console.SetError(errors);
                try
                {
                    s.Control.LoadData(file, -1);
                }
                finally
                {
                    Console.SetError(stderr);
                }

                // Trim drops the line end, so the captured text must be exactly one file error
                // with the code of this case.
                Assert.Equal(string.Format("Error {0}: file \"{1}\"", code, file), errors.ToString().Trim());
                Assert.Equal(before, s.Rows());
            }
        }
    }
}
