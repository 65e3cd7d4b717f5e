using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.MonitoringControl;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Registers a column generator and a matching comparer for every sortable CAN property. The
    /// comparer's element type must match the array type the generator produces.
    /// </summary>
    public abstract class CANDataService<MyDecoder> : DataService<CANDatagram, MyDecoder> where MyDecoder : ICANDatagramDecoder
    {
        public CANDataService(CANDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool dynamic, MyDecoder decoder, torneTec.BusNavigator.MonitoringControl.IServiceProvider serviceProvider)
            : base(rawBuffer, eventSupport, dynamic, decoder, serviceProvider)
		{
        }

        /// <summary>
        /// Assigning with the indexer means a property registered twice keeps only its last entry.
        /// </summary>
        protected override void CreateVerticalSupport(IDictionary<Property, VerticalSupport> toFill, CANDatagram[] array)
		{
            var generator0 = new CANIdDirectVerticalArrayGenerator(array);
            // Comparer and generator element types must agree; here that type is UInt32. A
            // mismatch would fail when values are compared.
            var comparer0 = IndirectComparerSelector.Select<UInt32>();
            toFill[Property.Id] = new VerticalSupport(comparer0, generator0);

            var generator1 = new CANIdFormatDirectVerticalArrayGenerator(array);
            // Enum columns use EnumSelect rather than Select.
            var comparer1 = IndirectComparerSelector.EnumSelect<IdFormat>();
            toFill[Property.IdFormat] = new VerticalSupport(comparer1, generator1);

            var generator2 = new CANDirectionDirectVerticalArrayGenerator(array);
            var comparer2 = IndirectComparerSelector.EnumSelect<torneTec.BusNavigator.Monitoring.DataService.Data.Direction>();
            toFill[Property.Direction] = new VerticalSupport(comparer2, generator2);

            var generator3 = new CANBusStatusDirectVerticalArrayGenerator(array);
            var comparer3 = IndirectComparerSelector.EnumSelect<torneTec.BusNavigator.Monitoring.DataService.Data.BusStatus>();
            toFill[Property.BusStatus] = new VerticalSupport(comparer3, generator3);

            var generator4 = new CANControllerIDDirectVerticalArrayGenerator(array);
            var comparer4 = IndirectComparerSelector.Select<Byte>();
            toFill[Property.ControllerID] = new VerticalSupport(comparer4, generator4);

            var generator5 = new CANDataLengthCodeDirectVerticalArrayGenerator(array);
            var comparer5 = IndirectComparerSelector.Select<Byte>();
            toFill[Property.DataLengthCode] = new VerticalSupport(comparer5, generator5);

            var generator6 = new CANOnlineTimestampDirectVerticalArrayGenerator(array);
            var comparer6 = IndirectComparerSelector.Select<Double>();
            toFill[Property.OnlineTimestamp] = new VerticalSupport(comparer6, generator6);

            var generator7 = new CANApplicationTimestampDirectVerticalArrayGenerator(array);
            var comparer7 = IndirectComparerSelector.Select<Double>();
            toFill[Property.ApplicationTimestamp] = new VerticalSupport(comparer7, generator7);

            var generator8 = new CANDeltatimeDirectVerticalArrayGenerator(array);
            var comparer8 = IndirectComparerSelector.Select<Double>();
            toFill[Property.Deltatime] = new VerticalSupport(comparer8, generator8);

            var generator9 = new CANRawBytesDirectVerticalArrayGenerator(array);
            // Byte-array columns need an ArraySelect comparer, which compares element by element
            // rather than by reference.
            var comparer9 = IndirectComparerSelector.ArraySelect<Byte>();
            toFill[Property.RawBytes] = new VerticalSupport(comparer9, generator9);

            // One decoder instance is shared by every virtual generator, so it must handle
            // concurrent calls from their parallel fills.
            var decoderRef0 = Decoder;
            // Columns from here on are computed by the decoder. The ones above are read directly
            // from datagram fields.
            var generator10 = new CANNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer10 = IndirectComparerSelector.Select<String>();
            toFill[Property.Name] = new VerticalSupport(comparer10, generator10);

            var generator11 = new CANIdentifierVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer11 = IndirectComparerSelector.Select<CAN_Identifier>();
            toFill[Property.Identifier] = new VerticalSupport(comparer11, generator11);

            var generator12 = new CANControllerNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer12 = IndirectComparerSelector.Select<String>();
            toFill[Property.ControllerName] = new VerticalSupport(comparer12, generator12);

            var generator13 = new CANColorVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer13 = IndirectComparerSelector.EnumSelect<torneTec.BusNavigator.BusNavigatorCommonTypes.Data.DisplayColor>();
            toFill[Property.Color] = new VerticalSupport(comparer13, generator13);

            var generator14 = new CANDatabaseIDVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer14 = IndirectComparerSelector.Select<Int32>();
            toFill[Property.DatabaseID] = new VerticalSupport(comparer14, generator14);

            var generator15 = new CANDatabaseNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer15 = IndirectComparerSelector.Select<String>();
            toFill[Property.DatabaseName] = new VerticalSupport(comparer15, generator15);

            var generator16 = new CANMonitorTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer16 = IndirectComparerSelector.Select<Double>();
            toFill[Property.MonitorTimestamp] = new VerticalSupport(comparer16, generator16);

            var generator17 = new CANMeasurementTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer17 = IndirectComparerSelector.Select<Double>();
            toFill[Property.MeasurementTimestamp] = new VerticalSupport(comparer17, generator17);

            var generator18 = new CANBlocksetTypeVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer18 = IndirectComparerSelector.Select<String>();
            toFill[Property.BlocksetType] = new VerticalSupport(comparer18, generator18);

            var generator19 = new CANIconNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer19 = IndirectComparerSelector.Select<String>();
            toFill[Property.IconName] = new VerticalSupport(comparer19, generator19);

            var generator20 = new CANDateVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            // Date and Time both produce DateTime columns and are sorted with the same kind of
            // comparer.
            var comparer20 = IndirectComparerSelector.Select<DateTime>();
            toFill[Property.Date] = new VerticalSupport(comparer20, generator20);

            var generator21 = new CANTimeVirtualVerticalArrayGenerator<MyDecoder>(array, decoderRef0);
            var comparer21 = IndirectComparerSelector.Select<DateTime>();
            toFill[Property.Time] = new VerticalSupport(comparer21, generator21);
		}

        /// <summary>
        /// Builds a per-row getter. The index must be within rawBuffer, otherwise access throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override IHorizontalPropertyGetter GetValueInformation(int index)
		{
			// The getter stores its own copy of the entry, so later writes to rawBuffer do not
			// change what this getter returns.
			return new CANHorizontalPropertyGetter(ref rawBuffer[index], Decoder);
		}
    }
}
