/*
 * Abstract base for a data service over FLX_PDU datagrams: the constructor hands the raw buffer,
 * event support, dynamic flag, decoder and service provider unchanged to DataService, and this
 * class adds two views of the data. CreateVerticalSupport fills a dictionary that maps each
 * Property to a VerticalSupport, which pairs a comparer with an array generator so that a whole
 * column of values can be built from the datagram array. GetValueInformation gives the row view
 * instead: a getter over one datagram of rawBuffer together with the same Decoder. Each comparer
 * is typed to the element type its generator yields.
 */
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using System.Collections.Generic;
using torneTec.BusNavigator.MonitoringControl;
using System.Linq;
using System;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated {
    /// <summary>
    /// This generated base class contains all the required data structures to create a FLX_PDUDataService.
    /// </summary>
    /// <typeparam name="MyDecoder">Individually configured decoder type for the FLX_PDUDataService.</typeparam>
    public abstract class FLX_PDUDataService<MyDecoder> : DataService<FLX_PDUDatagram, MyDecoder> where MyDecoder : IFLX_PDUDatagramDecoder {
        /// <summary>
        /// This class adds no state of its own; rawBuffer and Decoder used below are inherited
        /// members, not fields declared here.
        /// </summary>
        public FLX_PDUDataService(FLX_PDUDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool dynamic, MyDecoder decoder, torneTec.BusNavigator.MonitoringControl.IServiceProvider serviceProvider) : base(rawBuffer, eventSupport, dynamic, decoder, serviceProvider) { }

        /// <summary>
        /// This function is used to set the information required for accessing the specific data when virtual vertical support is required.
        /// </summary>
        /// <param name="toFill">Specifies the dictionary with cached information needed to access the property accordingly for the set property.</param>
        /// <param name="array">The source array of datagrams for creating the index of values.</param>
        protected override void CreateVerticalSupport(IDictionary<Property, VerticalSupport> toFill, FLX_PDUDatagram[] array) {
			// Type and RawBytes use Direct generators that take only the array and read the value
			// straight from each datagram, while every later property uses a Virtual generator
			// that also receives the decoder.
			IArrayGenerator type = new FLX_PDUTypeDirectVerticalArrayGenerator(array);
			// Five properties (Type, Color, Direction, Channel, MessageStatus) get EnumSelect,
			// RawBytes gets ArraySelect<byte>, and all the rest get Select with the type their
			// generator yields.
			IIndirectComparer typeComp = IndirectComparerSelector.EnumSelect<PDUType>();
			// Entries are written through the indexer, so calling this again on the same
			// dictionary replaces the existing entries for these keys instead of failing on
			// duplicates.
			toFill[Property.Type] = new VerticalSupport(typeComp, type);
			IArrayGenerator rawBytes = new FLX_PDURawBytesDirectVerticalArrayGenerator(array);
			IIndirectComparer rawBytesComp = IndirectComparerSelector.ArraySelect<byte>();
			toFill[Property.RawBytes] = new VerticalSupport(rawBytesComp, rawBytes);
			// Decoder is read once into a local, and that same value is passed to every virtual
			// generator below, which stores it and consults it when building or updating its
			// column.
			MyDecoder dataInfo = Decoder;
			IArrayGenerator identifier = new FLX_PDUIdentifierVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer identifierComp = IndirectComparerSelector.Select<FLX_PDU_Identifier>();
			toFill[Property.Identifier] = new VerticalSupport(identifierComp, identifier);
			IArrayGenerator name = new FLX_PDUNameVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			// Name, IconName and ClusterName hold strings, and all three use Select<string>.
			IIndirectComparer nameComp = IndirectComparerSelector.Select<string>();
			toFill[Property.Name] = new VerticalSupport(nameComp, name);
			IArrayGenerator dataLengthCode = new FLX_PDUDataLengthCodeVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			// DataLengthCode, ClusterID and CycleCount are single-byte columns, so they use
			// Select<byte>, unlike RawBytes, which compares whole arrays with ArraySelect<byte>.
			IIndirectComparer dataLengthCodeComp = IndirectComparerSelector.Select<byte>();
			toFill[Property.DataLengthCode] = new VerticalSupport(dataLengthCodeComp, dataLengthCode);
			IArrayGenerator color = new FLX_PDUColorVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer colorComp = IndirectComparerSelector.EnumSelect<DisplayColor>();
			toFill[Property.Color] = new VerticalSupport(colorComp, color);
			IArrayGenerator iconName = new FLX_PDUIconNameVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer iconNameComp = IndirectComparerSelector.Select<string>();
			toFill[Property.IconName] = new VerticalSupport(iconNameComp, iconName);
			// Date and Time are separate columns that both hold DateTime values.
			IArrayGenerator date = new FLX_PDUDateVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer dateComp = IndirectComparerSelector.Select<DateTime>();
			toFill[Property.Date] = new VerticalSupport(dateComp, date);
			IArrayGenerator time = new FLX_PDUTimeVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer timeComp = IndirectComparerSelector.Select<DateTime>();
			toFill[Property.Time] = new VerticalSupport(timeComp, time);
			IArrayGenerator id = new FLX_PDUIdVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			// Id and CrcHeader are ushort columns.
			IIndirectComparer idComp = IndirectComparerSelector.Select<ushort>();
			toFill[Property.Id] = new VerticalSupport(idComp, id);
			IArrayGenerator clusterID = new FLX_PDUClusterIDVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer clusterIDComp = IndirectComparerSelector.Select<byte>();
			toFill[Property.ClusterID] = new VerticalSupport(clusterIDComp, clusterID);
			IArrayGenerator direction = new FLX_PDUDirectionVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer directionComp = IndirectComparerSelector.EnumSelect<Direction>();
			toFill[Property.Direction] = new VerticalSupport(directionComp, direction);
			// OnlineTimestamp, ApplicationTimestamp, Deltatime, MonitorTimestamp and
			// MeasurementTimestamp are all double columns that use Select<double>.
			IArrayGenerator onlineTimestamp = new FLX_PDUOnlineTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer onlineTimestampComp = IndirectComparerSelector.Select<double>();
			toFill[Property.OnlineTimestamp] = new VerticalSupport(onlineTimestampComp, onlineTimestamp);
			IArrayGenerator applicationTimestamp = new FLX_PDUApplicationTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer applicationTimestampComp = IndirectComparerSelector.Select<double>();
			toFill[Property.ApplicationTimestamp] = new VerticalSupport(applicationTimestampComp, applicationTimestamp);
			IArrayGenerator deltatime = new FLX_PDUDeltatimeVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer deltatimeComp = IndirectComparerSelector.Select<double>();
			toFill[Property.Deltatime] = new VerticalSupport(deltatimeComp, deltatime);
			IArrayGenerator channel = new FLX_PDUChannelVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer channelComp = IndirectComparerSelector.EnumSelect<FLXChannel>();
			toFill[Property.Channel] = new VerticalSupport(channelComp, channel);
			IArrayGenerator payloadPreambleBit = new FLX_PDUPayloadPreambleBitVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			// PayloadPreambleBit, NullFrameBit, SyncBit, StartUpBit and MessageStatusSupported are
			// bool columns that use Select<bool>.
			IIndirectComparer payloadPreambleBitComp = IndirectComparerSelector.Select<bool>();
			toFill[Property.PayloadPreambleBit] = new VerticalSupport(payloadPreambleBitComp, payloadPreambleBit);
			IArrayGenerator nullFrameBit = new FLX_PDUNullFrameBitVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer nullFrameBitComp = IndirectComparerSelector.Select<bool>();
			toFill[Property.NullFrameBit] = new VerticalSupport(nullFrameBitComp, nullFrameBit);
			IArrayGenerator syncBit = new FLX_PDUSyncBitVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer syncBitComp = IndirectComparerSelector.Select<bool>();
			toFill[Property.SyncBit] = new VerticalSupport(syncBitComp, syncBit);
			// The StartUpBit generator fills a bool array of length cap in parallel blocks of
			// PARALLEL_BLOCK_SIZE, with the block count rounded up from count. If the block size
			// were 4 and count 10, three blocks would cover indices 0-3, 4-7 and 8-9. Entries from
			// count up to cap stay false until UpdateValue is called for that index.
			IArrayGenerator startUpBit = new FLX_PDUStartUpBitVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer startUpBitComp = IndirectComparerSelector.Select<bool>();
			toFill[Property.StartUpBit] = new VerticalSupport(startUpBitComp, startUpBit);
			IArrayGenerator crcHeader = new FLX_PDUCrcHeaderVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer crcHeaderComp = IndirectComparerSelector.Select<ushort>();
			toFill[Property.CrcHeader] = new VerticalSupport(crcHeaderComp, crcHeader);
			IArrayGenerator cycleCount = new FLX_PDUCycleCountVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer cycleCountComp = IndirectComparerSelector.Select<byte>();
			toFill[Property.CycleCount] = new VerticalSupport(cycleCountComp, cycleCount);
			IArrayGenerator messageStatusSupported = new FLX_PDUMessageStatusSupportedVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer messageStatusSupportedComp = IndirectComparerSelector.Select<bool>();
			toFill[Property.MessageStatusSupported] = new VerticalSupport(messageStatusSupportedComp, messageStatusSupported);
			IArrayGenerator messageStatus = new FLX_PDUMessageStatusVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer messageStatusComp = IndirectComparerSelector.EnumSelect<FLXMessageStatus>();
			toFill[Property.MessageStatus] = new VerticalSupport(messageStatusComp, messageStatus);
			IArrayGenerator clusterName = new FLX_PDUClusterNameVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer clusterNameComp = IndirectComparerSelector.Select<string>();
			toFill[Property.ClusterName] = new VerticalSupport(clusterNameComp, clusterName);
			IArrayGenerator monitorTimestamp = new FLX_PDUMonitorTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer monitorTimestampComp = IndirectComparerSelector.Select<double>();
			toFill[Property.MonitorTimestamp] = new VerticalSupport(monitorTimestampComp, monitorTimestamp);
			IArrayGenerator measurementTimestamp = new FLX_PDUMeasurementTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, dataInfo);
			IIndirectComparer measurementTimestampComp = IndirectComparerSelector.Select<double>();
			// MeasurementTimestamp is the last entry, so any Property not assigned above gets no
			// VerticalSupport from this method.
			toFill[Property.MeasurementTimestamp] = new VerticalSupport(measurementTimestampComp, measurementTimestamp);
			
        }

        /// <summary>
        /// This function is used to retrieve a horizontal property getter for accessing the required datagram information
        /// </summary>
        /// <param name="index">The specified Datagram from which the horizontal property getter is obtained</param>
        /// <returns>An IHorizontalPropertyGetter interface that encapsulates information about the monitored FLX_PDUDatagram.</returns>
        public override IHorizontalPropertyGetter GetValueInformation(int index) {
            // The datagram is passed by ref together with the decoder. index must lie within
            // rawBuffer, or the array access throws IndexOutOfRangeException before the getter is
            // built.
            return new FLX_PDUHorizontalPropertyGetter(ref rawBuffer[index], Decoder);
        }
    }
}
