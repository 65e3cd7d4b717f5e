/*
 * Sends frames and switches among the free, latest-per-identifier and hierarchical views, checking
 * row counts and which payloads each view shows. While frozen, every view is built from the data
 * present at Pause. After Stop the views read the live buffer again, including the frames that
 * arrived while frozen.
 */
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;
using Xunit;

namespace Tests.Can
{
    [Collection("Can")]
    public class CanViewModeTests
    {
        [Fact]
        public void ViewsShowTheSameDataLiveFrozenAndStopped()
        {
            using (var s = ControlSession.Can(100))
            {
                s.Play();
                // Four frames on three identifiers, with 0x100 sent twice.
                s.Send(s.Frame(0x100, 1), s.Frame(0x200, 2), s.Frame(0x100, 3), s.Frame(0x123, 4));

                s.ChooseView("latestViewMenuItem");
                Assert.Equal(KernelViewMode.StaticView, s.Controller.CurrentViewMode);
                // One row per identifier with its latest frame, updated live.
                Assert.Equal(3, s.Kernel.Count);
                s.Send(s.Frame(0x100, 5));
                Assert.Equal(3, s.Kernel.Count);
                // Column 3 is RawBytes; the 0x100 row now shows the frame sent with 05.
                Assert.Contains("05", s.Rows().Single(r => r[1] == "EngineData")[3]);

                s.ChooseView("hierchByIdViewItem");
                // Three collapsed group rows, one per identifier.
                Assert.Equal(3, s.Kernel.Count);
                Assert.Equal(new[] { "0x100 RX 0", "0x123 RX 0", "0x200 RX 0" }, s.Column(Property.Identifier));
                s.Kernel.Expand(0);
                // The 0x100 group lists all three of its frames in time order.
                Assert.Equal(new[] { "01", "03", "05" }, s.Rows().Skip(1).Take(3).Select(r => r[3]).ToArray());

                s.ChooseView("freeViewMenuItem");
                // Back in the free view, all five frames are one row each.
                Assert.Equal(5, s.Kernel.Count);

                s.Freeze();
                s.Send(s.Frame(0x300, 6), s.Frame(0x100, 7));
                // Frames sent while frozen do not add rows.
                Assert.Equal(5, s.Kernel.Count);
                s.ChooseView("latestViewMenuItem");
                // The latest view is built from the frozen data: 0x300 is absent and 0x100 still
                // shows 05.
                Assert.Equal(3, s.Kernel.Count);
                Assert.Contains("05", s.Rows().Single(r => r[1] == "EngineData")[3]);
                s.ChooseView("hierchByIdViewItem");
                Assert.Equal(3, s.Kernel.Count);

                s.Stop();
                // Stopped shows the live buffer again: what came while frozen is there.
                Assert.Equal(4, s.Kernel.Count);
                s.ChooseView("latestViewMenuItem");
                Assert.Contains("07", s.Rows().Single(r => r[1] == "EngineData")[3]);
                s.ChooseView("freeViewMenuItem");
                // The free view lists all seven frames in send order.
                Assert.Equal(new[] { "01", "02", "03", "04", "05", "06", "07" }, s.Rows().Select(r => r[3]).ToArray());
            }
        }
    }
}
