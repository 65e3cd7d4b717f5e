/*
 * Drives the column-header sort of the CAN monitor through the continuous, latest-per-identifier,
 * hierarchical, frozen and live-sorted views. Each view gets the same five frames. A sort is
 * judged by reading another column, mostly RawBytes, whose single payload byte gives each frame's
 * send position.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using Xunit;

namespace Tests.Can
{
    [Collection("Can")]
    public class CanSortingTests
    {
        /// <summary>
        /// The payload byte equals the frame's send position, so "01" to "05" in RawBytes show
        /// arrival order. 0x100 is sent twice, so there are ties on Id and two frames in one group.
        /// </summary>
        private static void SendFive(ControlSession s)
        {
            s.Send(s.Frame(0x300, 1), s.Frame(0x100, 2), s.Frame(0x200, 3), s.Frame(0x123, 4), s.Frame(0x100, 5));
        }

        /// <summary>Three header clicks: ascending, descending, then the view's own order again; the sort mark follows.</summary>
        private static void AssertThreeClicks(ControlSession s, Property column, Property shown, IEnumerable<string> ascending, IEnumerable<string> unsorted)
        {
            Assert.Equal(SortOrder.Ascending, s.ClickHeader(column));
            Assert.Equal(ascending, s.Column(shown));
            Assert.Equal(SortOrder.Descending, s.ClickHeader(column));
            Assert.Equal(ascending.Reverse(), s.Column(shown));
            Assert.Equal(SortOrder.None, s.ClickHeader(column));
            Assert.Equal(unsorted, s.Column(shown));
        }

        [Fact]
        public void HeaderClicksSortAscendingDescendingThenTimeOrderInEveryView()
        {
            using (var s = ControlSession.Can(100))
            {
                s.Play();
                SendFive(s);
                var time = new[] { "01", "02", "03", "04", "05" };

                // Continuous view, live: a number, a text and a time column.
                AssertThreeClicks(s, Property.Id, Property.RawBytes, new[] { "02", "05", "04", "03", "01" }, time);
                // The two 0x100 frames have the same name and stay adjacent in every state.
                AssertThreeClicks(s, Property.Name, Property.Id, new[] { "0x123", "0x300", "0x200", "0x100", "0x100" }, new[] { "0x300", "0x100", "0x200", "0x123", "0x100" });
                // Timestamp ascending is the arrival order itself, so all three states show the
                // same list.
                AssertThreeClicks(s, Property.OnlineTimestamp, Property.RawBytes, time, time);
                // RawBytes ascending also matches arrival order, because the payload bytes were
                // chosen as 1 to 5.
                AssertThreeClicks(s, Property.RawBytes, Property.RawBytes, time, time);

                // Static view: one row per identifier, its latest frame.
                s.ChooseView("latestViewMenuItem");
                // The static view's own order is captured before any click, as the expected result
                // of the third click.
                var latest = s.Column(Property.RawBytes);
                // Four rows, one per identifier; 0x100 shows its latest frame, 05.
                AssertThreeClicks(s, Property.Id, Property.RawBytes, new[] { "05", "04", "03", "01" }, latest);
                AssertThreeClicks(s, Property.Identifier, Property.RawBytes, new[] { "05", "04", "03", "01" }, latest);

                // Hierarchical view: the identifier column orders the groups (two states), the
                // other columns the frames inside each group.
                s.ChooseView("hierchByIdViewItem");
                // The hierarchical view opens with its identifier column already ascending. The
                // click cycle there has only two states, so the first click gives Descending and
                // the next gives Ascending again.
                Assert.Equal(SortOrder.Ascending, s.TreeView.ColumnModel.Single(c => c.ID == (int)Property.Identifier).SortOrder);
                Assert.Equal(SortOrder.Descending, s.ClickHeader(Property.Identifier));
                // A group row's identifier text holds the identifier, the direction and the
                // controller number.
                Assert.Equal(new[] { "0x300 RX 0", "0x200 RX 0", "0x123 RX 0", "0x100 RX 0" }, s.Column(Property.Identifier));
                Assert.Equal(SortOrder.Ascending, s.ClickHeader(Property.Identifier));
                Assert.Equal(new[] { "0x100 RX 0", "0x123 RX 0", "0x200 RX 0", "0x300 RX 0" }, s.Column(Property.Identifier));
                // Expanding the first group, 0x100, puts its two frames at rows 1 and 2; Skip(1)
                // steps over the group row.
                s.Kernel.Expand(0);
                Assert.Equal(SortOrder.Ascending, s.ClickHeader(Property.OnlineTimestamp));
                Assert.Equal(new[] { "02", "05" }, s.Column(Property.RawBytes).Skip(1).Take(2));
                Assert.Equal(SortOrder.Descending, s.ClickHeader(Property.OnlineTimestamp));
                Assert.Equal(new[] { "05", "02" }, s.Column(Property.RawBytes).Skip(1).Take(2));
                Assert.Equal(SortOrder.None, s.ClickHeader(Property.OnlineTimestamp));
                Assert.Equal(new[] { "02", "05" }, s.Column(Property.RawBytes).Skip(1).Take(2));

                // Frozen: the sort works on the frozen rows, new frames stay out.
                s.ChooseView("freeViewMenuItem");
                // Pause freezes the free view, so 0x050 is buffered but not shown. The Id sort
                // therefore still covers only the five earlier frames.
                s.Freeze();
                s.Send(s.Frame(0x050, 6));
                AssertThreeClicks(s, Property.Id, Property.RawBytes, new[] { "02", "05", "04", "03", "01" }, time);

                // A sorted live view keeps new frames in their place.
                s.Play();
                // After Play the frozen-out 0x050 and the new 0x110 appear too. Because the Id
                // sort is still ascending, both are placed by identifier rather than appended at
                // the end.
                Assert.Equal(SortOrder.Ascending, s.ClickHeader(Property.Id));
                s.Send(s.Frame(0x110, 7));
                Assert.Equal(new[] { "0x050", "0x100", "0x100", "0x110", "0x123", "0x200", "0x300" }, s.Column(Property.Id));
            }
        }
    }
}
