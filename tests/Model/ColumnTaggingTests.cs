/*
 * Checks which columns ColumnSource offers for each bus type and which header text it and Helper
 * give for a property on a bus. The expected column sets are built from groups of Property values
 * shared between buses, so each theory row is the union of the groups tagged for that bus. Both
 * lookups are checked against the same expected text, including null for a property the bus does
 * not carry.
 */
using System.Linq;
using torneTec.BusNavigator.BusMonitoringControl.DataProviders;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using Xunit;

namespace Tests.Model
{
    /// <summary>
    /// The BusType tags of Property pick the columns each bus offers (ColumnSource, used by the
    /// header's column dialog) and their header texts.
    /// </summary>
    public class ColumnTaggingTests
    {
        /// <summary>
        /// Offered by every tagged bus type in the rows below.
        /// </summary>
        static readonly Property[] Common =
        {
            Property.Id, Property.Direction, Property.DataLengthCode, Property.OnlineTimestamp, Property.ApplicationTimestamp,
            Property.Deltatime, Property.RawBytes, Property.Name, Property.Identifier, Property.MonitorTimestamp,
            Property.MeasurementTimestamp, Property.Date, Property.Time
        };

        static readonly Property[] CanOnly = { Property.IdFormat, Property.BusStatus };
        static readonly Property[] CanAndLin = { Property.ControllerID, Property.ControllerName, Property.DatabaseID, Property.DatabaseName, Property.BlocksetType };
        static readonly Property[] LinOnly = { Property.EventID, Property.EventSubID, Property.FrameStatus, Property.Checksum, Property.ChecksumMode };
        /// <summary>
        /// Shared by FlexRay and Analyzer, which end up with identical column sets.
        /// </summary>
        static readonly Property[] FlexRayAndPdu =
        {
            Property.ClusterID, Property.Channel, Property.PayloadPreambleBit, Property.NullFrameBit, Property.SyncBit,
            Property.StartUpBit, Property.CrcHeader, Property.CycleCount, Property.MessageStatusSupported,
            Property.MessageStatus, Property.ClusterName
        };
        /// <summary>
        /// Offered by D2XX, FlexRay and Analyzer, but not by CAN.
        /// </summary>
        static readonly Property[] LinAndFlexRay = { Property.Type };

        /// <summary>
        /// D2XX takes the two groups named for LIN, and CAN only the CAN-and-LIN group.
        /// </summary>
        public static TheoryData<BusType, Property[]> Columns = new TheoryData<BusType, Property[]>
        {
            { BusType.CAN, Common.Concat(CanOnly).Concat(CanAndLin).ToArray() },
            { BusType.D2XX, Common.Concat(CanAndLin).Concat(LinOnly).Concat(LinAndFlexRay).ToArray() },
            { BusType.FlexRay, Common.Concat(FlexRayAndPdu).Concat(LinAndFlexRay).ToArray() },
            { BusType.Analyzer, Common.Concat(FlexRayAndPdu).Concat(LinAndFlexRay).ToArray() },
        };

        /// <summary>
        /// Each bus gets exactly its columns, each once; internal values (signals, icon name,
        /// colour, internal identifier, cycle repetition) are offered for none.
        /// </summary>
        [Theory]
        [MemberData(nameof(Columns))]
        public void EachBusOffersExactlyItsColumns(BusType bus, Property[] expected)
        {
            // AvailableProperties holds ints, so the expected values are cast to int; both sides
            // are sorted, which checks the set and how often each value appears, but not the
            // order.
            var offered = ColumnSource.CreateInstance(bus, null).AvailableProperties.ToList();

            Assert.Equal(expected.Select(p => (int)p).OrderBy(p => p), offered.OrderBy(p => p));
        }

        [Fact]
        public void ABusKindWithoutTagsOffersNoColumns()
        {
            // E1Bus carries none of the tags in use, so the list it offers is empty.
            Assert.Empty(ColumnSource.CreateInstance(BusType.E1Bus, null).AvailableProperties);
        }

        [Theory]
        [InlineData(BusType.CAN, Property.Id, "ID")]
        [InlineData(BusType.D2XX, Property.Id, "ID")]
        [InlineData(BusType.FlexRay, Property.Id, "Frame ID")]
        [InlineData(BusType.Analyzer, Property.Id, "Frame ID")]
        [InlineData(BusType.D2XX, Property.Checksum, "Checksum")]
        [InlineData(BusType.CAN, Property.Checksum, null)]
        [InlineData(BusType.D2XX, Property.EventID, "Event")]
        [InlineData(BusType.CAN, Property.EventID, null)]
        [InlineData(BusType.FlexRay, Property.ControllerID, null)]
        [InlineData(BusType.Analyzer, Property.Channel, "Channel")]
        [InlineData(BusType.CAN, (Property)99, null)]
        public void HeaderTextFollowsTheBusTag(BusType bus, Property property, string text)
        {
            // The per-bus ColumnSource and the static Helper must give the same text; FlexRay and
            // Analyzer show "Frame ID" for Id where CAN and D2XX show "ID".
            Assert.Equal(text, ColumnSource.CreateInstance(bus, null).GetDisplayStringForProperty((int)property));
            Assert.Equal(text, Helper.GetDisplayStringForProperty((int)property, bus));
        }
    }
}
