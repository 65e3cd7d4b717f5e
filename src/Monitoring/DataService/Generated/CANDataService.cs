/*
 * Maps each CAN datagram property to a VerticalSupport, which pairs a comparer with the generator
 * that builds that property's column. Columns are built from one datagram array. Ten generators
 * copy a datagram field directly. Twelve generators compute their value through the service's
 * Decoder. GetValueInformation serves the row-wise view: it wraps one buffered datagram and the
 * same decoder in a CANHorizontalPropertyGetter, so the column and row paths give the same value
 * for the same property.
 */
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
    /// Subclasses supply the concrete decoder type. The base DataService receives the buffer, the
    /// event support, the dynamic flag and the decoder unchanged.
    /// </summary>
    public abstract class CANDataService<MyDecoder> : DataService<CANDatagram, MyDecoder> where MyDecoder : ICANDatagramDecoder
    {
        public CANDataService(CANDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool dynamic, MyDecoder decoder, torneTec.BusNavigator.MonitoringControl.IServiceProvider serviceProvider)
            : base(rawBuffer, eventSupport, dynamic, decoder, serviceProvider)
		{
        }

        /// <summary>
        /// Fills toFill by Property using the indexer, so an entry that is already present for a
        /// property is replaced rather than causing an exception. Every generator shares the same
        /// array reference, so the columns stay in line with the datagrams stored in it.
        /// </summary>
        protected override void CreateVerticalSupport(IDictionary<Property, VerticalSupport> toFill, CANDatagram[] array)
		{
            var idGenerator = new CANIdDirectVerticalArrayGenerator(array);
            // Select is used for plain value types and strings, EnumSelect for enum columns and
            // ArraySelect for byte-array columns. When adding a column, keep the comparer's type
            // argument equal to the element type the generator allocates, as BlocksetType does
            // with String[] and Select<String>.
            var idComparer = IndirectComparerSelector.Select<UInt32>();
            toFill[Property.Id] = new VerticalSupport(idComparer, idGenerator);

            var idFormatGenerator = new CANIdFormatDirectVerticalArrayGenerator(array);
            var idFormatComparer = IndirectComparerSelector.EnumSelect<IdFormat>();
            toFill[Property.IdFormat] = new VerticalSupport(idFormatComparer, idFormatGenerator);

            var directionGenerator = new CANDirectionDirectVerticalArrayGenerator(array);
            var directionComparer = IndirectComparerSelector.EnumSelect<torneTec.BusNavigator.Monitoring.DataService.Data.Direction>();
            toFill[Property.Direction] = new VerticalSupport(directionComparer, directionGenerator);

            var busStatusGenerator = new CANBusStatusDirectVerticalArrayGenerator(array);
            var busStatusComparer = IndirectComparerSelector.EnumSelect<torneTec.BusNavigator.Monitoring.DataService.Data.BusStatus>();
            toFill[Property.BusStatus] = new VerticalSupport(busStatusComparer, busStatusGenerator);

            var controllerIDGenerator = new CANControllerIDDirectVerticalArrayGenerator(array);
            var controllerIDComparer = IndirectComparerSelector.Select<Byte>();
            toFill[Property.ControllerID] = new VerticalSupport(controllerIDComparer, controllerIDGenerator);

            var dataLengthCodeGenerator = new CANDataLengthCodeDirectVerticalArrayGenerator(array);
            var dataLengthCodeComparer = IndirectComparerSelector.Select<Byte>();
            toFill[Property.DataLengthCode] = new VerticalSupport(dataLengthCodeComparer, dataLengthCodeGenerator);

            var onlineTimestampGenerator = new CANOnlineTimestampDirectVerticalArrayGenerator(array);
            var onlineTimestampComparer = IndirectComparerSelector.Select<Double>();
            toFill[Property.OnlineTimestamp] = new VerticalSupport(onlineTimestampComparer, onlineTimestampGenerator);

            var applicationTimestampGenerator = new CANApplicationTimestampDirectVerticalArrayGenerator(array);
            var applicationTimestampComparer = IndirectComparerSelector.Select<Double>();
            toFill[Property.ApplicationTimestamp] = new VerticalSupport(applicationTimestampComparer, applicationTimestampGenerator);

            var deltatimeGenerator = new CANDeltatimeDirectVerticalArrayGenerator(array);
            var deltatimeComparer = IndirectComparerSelector.Select<Double>();
            toFill[Property.Deltatime] = new VerticalSupport(deltatimeComparer, deltatimeGenerator);

            var rawBytesGenerator = new CANRawBytesDirectVerticalArrayGenerator(array);
            // RawBytes compares whole arrays, so it needs the array-aware selector instead of
            // Select.
            var rawBytesComparer = IndirectComparerSelector.ArraySelect<Byte>();
            toFill[Property.RawBytes] = new VerticalSupport(rawBytesComparer, rawBytesGenerator);

            // The decoder is read once and shared by all twelve virtual generators that follow.
            // Each of them calls it per row, and in parallel while a column is being built.
            var decoder = Decoder;
            // From here on, values are not stored in the datagram; the decoder produces them, so
            // their cost and their result depend on the decoder supplied at construction.
            var nameGenerator = new CANNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var nameComparer = IndirectComparerSelector.Select<String>();
            toFill[Property.Name] = new VerticalSupport(nameComparer, nameGenerator);

            var identifierGenerator = new CANIdentifierVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var identifierComparer = IndirectComparerSelector.Select<CAN_Identifier>();
            toFill[Property.Identifier] = new VerticalSupport(identifierComparer, identifierGenerator);

            var controllerNameGenerator = new CANControllerNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var controllerNameComparer = IndirectComparerSelector.Select<String>();
            toFill[Property.ControllerName] = new VerticalSupport(controllerNameComparer, controllerNameGenerator);

            var colorGenerator = new CANColorVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var colorComparer = IndirectComparerSelector.EnumSelect<torneTec.BusNavigator.BusNavigatorCommonTypes.Data.DisplayColor>();
            toFill[Property.Color] = new VerticalSupport(colorComparer, colorGenerator);

            var databaseIDGenerator = new CANDatabaseIDVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var databaseIDComparer = IndirectComparerSelector.Select<Int32>();
            toFill[Property.DatabaseID] = new VerticalSupport(databaseIDComparer, databaseIDGenerator);

            var databaseNameGenerator = new CANDatabaseNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var databaseNameComparer = IndirectComparerSelector.Select<String>();
            toFill[Property.DatabaseName] = new VerticalSupport(databaseNameComparer, databaseNameGenerator);

            var monitorTimestampGenerator = new CANMonitorTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var monitorTimestampComparer = IndirectComparerSelector.Select<Double>();
            toFill[Property.MonitorTimestamp] = new VerticalSupport(monitorTimestampComparer, monitorTimestampGenerator);

            var measurementTimestampGenerator = new CANMeasurementTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var measurementTimestampComparer = IndirectComparerSelector.Select<Double>();
            toFill[Property.MeasurementTimestamp] = new VerticalSupport(measurementTimestampComparer, measurementTimestampGenerator);

            var blocksetTypeGenerator = new CANBlocksetTypeVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var blocksetTypeComparer = IndirectComparerSelector.Select<String>();
            toFill[Property.BlocksetType] = new VerticalSupport(blocksetTypeComparer, blocksetTypeGenerator);

            var iconNameGenerator = new CANIconNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var iconNameComparer = IndirectComparerSelector.Select<String>();
            toFill[Property.IconName] = new VerticalSupport(iconNameComparer, iconNameGenerator);

            var dateGenerator = new CANDateVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var dateComparer = IndirectComparerSelector.Select<DateTime>();
            // Date and Time both use DateTime comparers. Which part of the DateTime each one
            // carries is up to the decoder.
            toFill[Property.Date] = new VerticalSupport(dateComparer, dateGenerator);

            var timeGenerator = new CANTimeVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            var timeComparer = IndirectComparerSelector.Select<DateTime>();
            toFill[Property.Time] = new VerticalSupport(timeComparer, timeGenerator);
		}

        /// <summary>
        /// Returns a new getter for each call. The index must be within rawBuffer, or the array
        /// access throws before any getter is made.
        /// </summary>
        public override IHorizontalPropertyGetter GetValueInformation(int index)
		{
			// The datagram is passed by reference, but the getter keeps it in its own field, and
			// GetValue reads that field rather than the buffer slot.
			return new CANHorizontalPropertyGetter(ref rawBuffer[index], Decoder);
		}
    }
}
