/*
 * Builds column-oriented ("vertical") views over a buffer of FLXDatagram records so each property
 * can be compared and indexed as one array. CreateVerticalSupport pairs one array generator with
 * one comparer for every Property key. Direct generators copy a field from each datagram. Virtual
 * generators ask the decoder to derive the value. Every generator shares the same pattern:
 * CreateIndex fills a new column in parallel blocks, and UpdateValue refreshes one slot after the
 * buffer changes. The CAN, LIN and FLX_PDU generators here follow that pattern for their own
 * datagram types but are not registered by this service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using IServiceProvider = torneTec.BusNavigator.MonitoringControl.IServiceProvider;

namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Keeps the decoder type generic so the virtual generators can be built as
    /// FLX...Generator&lt;MyDecoder&gt; and call the decoder without going through the interface.
    /// </summary>
    public abstract class FLXDataService<MyDecoder> : DataService<FLXDatagram, MyDecoder> where MyDecoder : IFLXDatagramDecoder
    {
        /// <summary>
        /// Passes everything to the base; this class adds only the property table and the per-row
        /// getter.
        /// </summary>
        public FLXDataService(FLXDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool dynamic, MyDecoder decoder, IServiceProvider serviceProvider)
            : base(rawBuffer, eventSupport, dynamic, decoder, serviceProvider)
        {
        }

        /// <summary>
        /// Fills toFill with one VerticalSupport per property, using the indexer so a key already
        /// present is overwritten instead of throwing. Each comparer must match the element type of
        /// the column its generator builds. For example, the channel generator below builds
        /// FLXChannel[] and is paired with EnumSelect&lt;FLXChannel&gt;, and the application
        /// timestamp generator builds double[] and is paired with Select&lt;double&gt;. A mismatch
        /// would pair a comparer with a column of another type.
        /// </summary>
        protected override void CreateVerticalSupport(IDictionary<Property, VerticalSupport> toFill, FLXDatagram[] array)
        {

            // The array argument is stored by reference in each generator, not copied, so all
            // generators read the same buffer that later UpdateValue calls see.
            IArrayGenerator IdGenerator = new FLXIdDirectVerticalArrayGenerator(array);
            // Plain value types use Select, enum-typed properties use EnumSelect, and the
            // byte-array RawBytes column uses ArraySelect.
            IIndirectComparer IdComparer = IndirectComparerSelector.Select<ushort>();
            
            toFill[Property.Id] = new VerticalSupport(IdComparer, IdGenerator);
            
            IArrayGenerator ClusterIDGenerator = new FLXClusterIDDirectVerticalArrayGenerator(array);
            IIndirectComparer ClusterIDComparer = IndirectComparerSelector.Select<byte>();
            
            toFill[Property.ClusterID] = new VerticalSupport(ClusterIDComparer, ClusterIDGenerator);
            
            IArrayGenerator DataLengthCode = new FLXDataLengthCodeDirectVerticalArrayGenerator(array);
            IIndirectComparer DataLengthCodeComparer = IndirectComparerSelector.Select<byte>();
            
            toFill[Property.DataLengthCode] = new VerticalSupport(DataLengthCodeComparer, DataLengthCode);
            
            IArrayGenerator Direction = new FLXDirectionDirectVerticalArrayGenerator(array);
            IIndirectComparer DirectionComparer = IndirectComparerSelector.EnumSelect<Direction>();
            
            toFill[Property.Direction] = new VerticalSupport(DirectionComparer, Direction);
            
            IArrayGenerator OnlineTimestamp = new FLXOnlineTimestampDirectVerticalArrayGenerator(array);
            IIndirectComparer OnlineTimestampComparer = IndirectComparerSelector.Select<double>();
            
            toFill[Property.OnlineTimestamp] = new VerticalSupport(OnlineTimestampComparer, OnlineTimestamp);
            
            IArrayGenerator ApplicationTimestamp = new FLXApplicationTimestampDirectVerticalArrayGenerator(array);
            IIndirectComparer ApplicationTimestampComparer = IndirectComparerSelector.Select<double>();
            
            toFill[Property.ApplicationTimestamp] = new VerticalSupport(ApplicationTimestampComparer, ApplicationTimestamp);
            
            IArrayGenerator Deltatime = new FLXDeltatimeDirectVerticalArrayGenerator(array);
            IIndirectComparer DeltatimeComparer = IndirectComparerSelector.Select<double>();
            
            toFill[Property.Deltatime] = new VerticalSupport(DeltatimeComparer, Deltatime);
            
            IArrayGenerator RawBytes = new FLXRawBytesDirectVerticalArrayGenerator(array);
            // RawBytes is the only property here whose comparer is chosen for arrays, because each
            // cell holds a byte array rather than a single value.
            IIndirectComparer RawBytesComparer = IndirectComparerSelector.ArraySelect<byte>();
            
            toFill[Property.RawBytes] = new VerticalSupport(RawBytesComparer, RawBytes);
            
            IArrayGenerator Channel = new FLXChannelDirectVerticalArrayGenerator(array);
            IIndirectComparer ChannelComparer = IndirectComparerSelector.EnumSelect<FLXChannel>();
            
            toFill[Property.Channel] = new VerticalSupport(ChannelComparer, Channel);
            
            IArrayGenerator PayloadPreambleBit = new FLXPayloadPreambleBitDirectVerticalArrayGenerator(array);
            IIndirectComparer PayloadPreambleBitComparer = IndirectComparerSelector.Select<bool>();
            
            toFill[Property.PayloadPreambleBit] = new VerticalSupport(PayloadPreambleBitComparer, PayloadPreambleBit);
            
            IArrayGenerator NullFrameBit = new FLXNullFrameBitDirectVerticalArrayGenerator(array);
            IIndirectComparer NullFrameBitComparer = IndirectComparerSelector.Select<bool>();
            
            toFill[Property.NullFrameBit] = new VerticalSupport(NullFrameBitComparer, NullFrameBit);
            
            IArrayGenerator SyncBit = new FLXSyncBitDirectVerticalArrayGenerator(array);
            IIndirectComparer SyncBitComparer = IndirectComparerSelector.Select<bool>();
            
            toFill[Property.SyncBit] = new VerticalSupport(SyncBitComparer, SyncBit);
            
            IArrayGenerator StartUpBit = new FLXStartUpBitDirectVerticalArrayGenerator(array);
            IIndirectComparer StartUpBitComparer = IndirectComparerSelector.Select<bool>();
            
            toFill[Property.StartUpBit] = new VerticalSupport(StartUpBitComparer, StartUpBit);
            
            IArrayGenerator CrcHeader = new FLXCrcHeaderDirectVerticalArrayGenerator(array);
            IIndirectComparer CrcHeaderComparer = IndirectComparerSelector.Select<ushort>();
            
            toFill[Property.CrcHeader] = new VerticalSupport(CrcHeaderComparer, CrcHeader);
            
            IArrayGenerator CycleCount = new FLXCycleCountDirectVerticalArrayGenerator(array);
            IIndirectComparer CycleCountComparer = IndirectComparerSelector.Select<byte>();
            
            toFill[Property.CycleCount] = new VerticalSupport(CycleCountComparer, CycleCount);
            
            IArrayGenerator MessageStatusSupported = new FLXMessageStatusSupportedDirectVerticalArrayGenerator(array);
            IIndirectComparer MessageStatusSupportedComparer = IndirectComparerSelector.Select<bool>();
            
            toFill[Property.MessageStatusSupported] = new VerticalSupport(MessageStatusSupportedComparer, MessageStatusSupported);
            
            IArrayGenerator MessageStatus = new FLXMessageStatusDirectVerticalArrayGenerator(array);
            IIndirectComparer MessageStatusComparer = IndirectComparerSelector.EnumSelect<FLXMessageStatus>();
            
            toFill[Property.MessageStatus] = new VerticalSupport(MessageStatusComparer, MessageStatus);
            

            // Reads the Decoder once and hands that same instance to every virtual generator
            // below, so all derived columns are computed by one decoder.
            MyDecoder decoder = Decoder;
            
            // From here on the generators are virtual: each value is computed by the decoder from
            // the datagram rather than read straight from a field.
            IArrayGenerator Name = new FLXNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer NameComparer = IndirectComparerSelector.Select<String>();
            
            toFill[Property.Name] = new VerticalSupport(NameComparer, Name);
            
            IArrayGenerator Type = new FLXTypeVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer TypeComparer = IndirectComparerSelector.Select<String>();
            
            toFill[Property.Type] = new VerticalSupport(TypeComparer, Type);
            
            IArrayGenerator Identifier = new FLXIdentifierVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer IdentifierComparer = IndirectComparerSelector.Select<FLX_Identifier>();
            
            toFill[Property.Identifier] = new VerticalSupport(IdentifierComparer, Identifier);
            
            IArrayGenerator Color = new FLXColorVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            // Color is the only decoder-derived property compared as an enum.
            IIndirectComparer ColorComparer = IndirectComparerSelector.EnumSelect<torneTec.BusNavigator.BusNavigatorCommonTypes.Data.DisplayColor>();
            
            toFill[Property.Color] = new VerticalSupport(ColorComparer, Color);
            
            IArrayGenerator ClusterName = new FLXClusterNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer ClusterNameComparer = IndirectComparerSelector.Select<String>();
            
            toFill[Property.ClusterName] = new VerticalSupport(ClusterNameComparer, ClusterName);
            
            IArrayGenerator IconName = new FLXIconNameVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer IconNameComparer = IndirectComparerSelector.Select<String>();
            
            toFill[Property.IconName] = new VerticalSupport(IconNameComparer, IconName);
            
            IArrayGenerator MonitorTimestamp = new FLXMonitorTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer MonitorTimestampComparer = IndirectComparerSelector.Select<double>();
            
            toFill[Property.MonitorTimestamp] = new VerticalSupport(MonitorTimestampComparer, MonitorTimestamp);
            
            IArrayGenerator MeasurementTimestamp = new FLXMeasurementTimestampVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer MeasurementTimestampComparer = IndirectComparerSelector.Select<double>();
            
            toFill[Property.MeasurementTimestamp] = new VerticalSupport(MeasurementTimestampComparer, MeasurementTimestamp);
            
            // Date and Time are two separate columns, each compared as a DateTime.
            IArrayGenerator Date = new FLXDateVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer DateComparer = IndirectComparerSelector.Select<DateTime>();
            
            toFill[Property.Date] = new VerticalSupport(DateComparer, Date);
            
            IArrayGenerator Time = new FLXTimeVirtualVerticalArrayGenerator<MyDecoder>(array, decoder);
            IIndirectComparer TimeComparer = IndirectComparerSelector.Select<DateTime>();
            
            toFill[Property.Time] = new VerticalSupport(TimeComparer, Time);
        }


        /// <summary>
        /// Gives a row-oriented getter for one record, passing the buffer element by reference
        /// together with the decoder. An index outside rawBuffer throws at the array access.
        /// </summary>
        public override IHorizontalPropertyGetter GetValueInformation(int index)
        {
            return new FLXHorizontalPropertyGetter(ref rawBuffer[index], Decoder);
        }
    }

    /// <summary>
    /// Builds a column of icon names by calling the decoder for each FLX datagram.
    /// </summary>
    public class FLXIconNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLXDatagramDecoder
    {
        /// <summary>
        /// The shared datagram buffer the column is built from.
        /// </summary>
        FLXDatagram[] array;
        /// <summary>
        /// Decoder used to derive each value; it is called from several threads inside CreateIndex.
        /// </summary>
        Decoder dataInfo;
        public FLXIconNameVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// Returns a new array of length cap with only the first count slots filled. Slots from
        /// count to cap stay null, the default for String. count must not exceed cap or the buffer
        /// length, or the loop indexes past an array end. With count 0 the batch count is 0, no
        /// work runs, and an all-null array is returned.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            String[] array2 = new String[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Rounds count up to whole blocks. With a block size of 1000 and count 2500, this is 2
            // + 1 = 3 batches, covering [0,1000), [1000,2000) and [2000,2500).
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            // Each parallel iteration writes a disjoint index range of array2, so the threads need
            // no locking on the result. The decoder, however, must tolerate concurrent GetIconName
            // calls.
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                // Math.Min clamps the last block to count, so the short final block never reads
                // past the filled range.
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetIconName(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// The parameter array is the column previously returned by CreateIndex, while this.array
        /// is the datagram buffer. The cast throws if a column of another element type is passed.
        /// index must be valid in both arrays.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (String[])array;
            array2[index] = dataInfo.GetIconName(ref this.array[index]);
        }
    }

    /// <summary>
    /// Builds a column of cluster names derived by the decoder, with the same blocking and null
    /// defaults as the icon-name column.
    /// </summary>
    public class FLXClusterNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLXDatagramDecoder
    {
        FLXDatagram[] array;
        Decoder dataInfo;
        public FLXClusterNameVirtualVerticalArrayGenerator(FLXDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// Only the first count entries are filled; the remaining cap minus count entries stay null
        /// until UpdateValue writes them.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            String[] array2 = new String[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetClusterName(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// Recomputes a single cluster name, for when one buffer slot was written after the column
        /// was built.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (String[])array;
            array2[index] = dataInfo.GetClusterName(ref this.array[index]);
        }
    }

    /// <summary>
    /// Builds a column of CAN_Identifier values derived by an ICANDatagramDecoder from a
    /// CANDatagram buffer.
    /// </summary>
    public class CANIdentifierVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ICANDatagramDecoder
    {
        CANDatagram[] array;
        Decoder dataInfo;
        public CANIdentifierVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// Slots beyond count hold default(CAN_Identifier) rather than a decoded value.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            CAN_Identifier[] array2 = new CAN_Identifier[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // Same ceiling division as the other generators: a partial final block adds one batch.
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetIdentifier(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// Casts the column to CAN_Identifier[], so it must be the array built by this generator's
        /// CreateIndex.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (CAN_Identifier[])array;
            array2[index] = dataInfo.GetIdentifier(ref this.array[index]);
        }
    }

    /// <summary>
    /// Direct generator: copies the onlineTimestamp field from each LIN datagram into a double
    /// column, with no decoder involved.
    /// </summary>
    public class LINOnlineTimestampDirectVerticalArrayGenerator : IArrayGenerator
    {
        LINDatagram[] array;
        public LINOnlineTimestampDirectVerticalArrayGenerator(LINDatagram[] array)
        {
            this.array = array;
        }

        /// <summary>
        /// Unfilled slots from count to cap stay 0.0, so they are indistinguishable from a real
        /// zero timestamp by value alone.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            double[] array2 = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = array[j].onlineTimestamp;
                }
            });
            return array2;
        }

        /// <summary>
        /// Refreshes one timestamp from the current buffer content at index.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            double[] buffer = (double[])array;
            buffer[index] = this.array[index].onlineTimestamp;
        }
    }

    /// <summary>
    /// Builds LIN icon names through an ILINDatagramDecoder, in the same way as the FLX icon-name
    /// column.
    /// </summary>
    public class LINIconNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
    {
        LINDatagram[] array;
        Decoder dataInfo;
        public LINIconNameVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// GetIconName runs concurrently across blocks, so the decoder must allow parallel reads.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            String[] array2 = new String[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetIconName(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array)
        {
            var array2 = (String[])array;
            array2[index] = dataInfo.GetIconName(ref this.array[index]);
        }
    }

    /// <summary>
    /// Builds FLX_PDU_Identifier values through the FLX_PDU decoder.
    /// </summary>
    public class FLX_PDUIdentifierVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        FLX_PDUDatagram[] array;
        Decoder dataInfo;
        public FLX_PDUIdentifierVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// Each block writes only its own index range of the identifier array, so the parallel
        /// writes do not overlap.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            FLX_PDU_Identifier[] array2 = new FLX_PDU_Identifier[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetIdentifier(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// The column must be an FLX_PDU_Identifier[] from CreateIndex; any other array type fails
        /// the cast.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (FLX_PDU_Identifier[])array;
            array2[index] = dataInfo.GetIdentifier(ref this.array[index]);
        }
    }

    /// <summary>
    /// For FLX_PDU datagrams, Direction comes from the decoder, whereas the FLX service above reads
    /// it with a direct generator.
    /// </summary>
    public class FLX_PDUDirectionVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : IFLX_PDUDatagramDecoder
    {
        FLX_PDUDatagram[] array;
        Decoder dataInfo;
        public FLX_PDUDirectionVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// Slots past count hold default(Direction), the enum value 0.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            Direction[] array2 = new Direction[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetDirection(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// Recomputes the direction of one PDU from its datagram through the decoder.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (Direction[])array;
            array2[index] = dataInfo.GetDirection(ref this.array[index]);
        }
    }

    /// <summary>
    /// Builds an int column of database IDs derived by the CAN decoder.
    /// </summary>
    public class CANDatabaseIDVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ICANDatagramDecoder
    {
        CANDatagram[] array;
        Decoder dataInfo;
        public CANDatabaseIDVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// Unfilled slots hold 0, which cannot be told apart from a decoded ID of 0.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            int[] array2 = new int[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetDatabaseID(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// Updates one database ID after the buffer slot at index changes.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (int[])array;
            array2[index] = dataInfo.GetDatabaseID(ref this.array[index]);
        }
    }

    /// <summary>
    /// Builds LIN names through the LIN decoder, with null in the slots past count.
    /// </summary>
    public class LINNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ILINDatagramDecoder
    {
        LINDatagram[] array;
        Decoder dataInfo;
        public LINNameVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// Work is split into blocks of PARALLEL_BLOCK_SIZE, as in every generator here.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            String[] array2 = new String[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetName(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// Recomputes one LIN name from the buffer entry at index.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (String[])array;
            array2[index] = dataInfo.GetName(ref this.array[index]);
        }
    }

    /// <summary>
    /// Direct generator copying the applicationTimestamp field of each LIN datagram.
    /// </summary>
    public class LINApplicationTimestampDirectVerticalArrayGenerator : IArrayGenerator
    {
        LINDatagram[] array;
        public LINApplicationTimestampDirectVerticalArrayGenerator(LINDatagram[] array)
        {
            this.array = array;
        }

        /// <summary>
        /// Same blocking as the online-timestamp column; slots from count to cap stay 0.0.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            double[] array2 = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = array[j].applicationTimestamp;
                }
            });
            return array2;
        }

        /// <summary>
        /// Reads the field from this.array, the buffer, and stores it in the column passed as
        /// array.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            double[] buffer = (double[])array;
            buffer[index] = this.array[index].applicationTimestamp;
        }
    }

    /// <summary>
    /// Direct generator for the channel field; CreateVerticalSupport registers it under
    /// Property.Channel with EnumSelect&lt;FLXChannel&gt;.
    /// </summary>
    public class FLXChannelDirectVerticalArrayGenerator : IArrayGenerator
    {
        FLXDatagram[] array;
        public FLXChannelDirectVerticalArrayGenerator(FLXDatagram[] array)
        {
            this.array = array;
        }

        /// <summary>
        /// Slots past count hold default(FLXChannel), the enum value 0.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            FLXChannel[] array2 = new FLXChannel[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = array[j].channel;
                }
            });
            return array2;
        }

        /// <summary>
        /// The cast requires the FLXChannel[] column produced by CreateIndex.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (FLXChannel[])array;
            array2[index] = this.array[index].channel;
        }
    }

    /// <summary>
    /// Direct generator registered under Property.ApplicationTimestamp, paired with
    /// Select&lt;double&gt;.
    /// </summary>
    public class FLXApplicationTimestampDirectVerticalArrayGenerator : IArrayGenerator
    {
        FLXDatagram[] array;
        public FLXApplicationTimestampDirectVerticalArrayGenerator(FLXDatagram[] array)
        {
            this.array = array;
        }

        /// <summary>
        /// Reads each datagram's applicationTimestamp without the decoder, so the cost per row is
        /// just a field copy.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            double[] array2 = new double[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = array[j].applicationTimestamp;
                }
            });
            return array2;
        }

        /// <summary>
        /// Refreshes one slot from the current buffer element.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            double[] buffer = (double[])array;
            buffer[index] = this.array[index].applicationTimestamp;
        }
    }

    /// <summary>
    /// Builds CAN names through the CAN decoder, with null in unfilled slots.
    /// </summary>
    public class CANNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder : ICANDatagramDecoder
    {
        CANDatagram[] array;
        Decoder dataInfo;
        public CANNameVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo)
        {
            this.array = array;
            this.dataInfo = dataInfo;
        }

        /// <summary>
        /// The decoder's GetName is called from parallel blocks, each covering a disjoint index
        /// range.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            String[] array2 = new String[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = dataInfo.GetName(ref array[j]);
                }
            });
            return array2;
        }

        /// <summary>
        /// Recomputes one CAN name; index must lie within both the buffer and the column.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (String[])array;
            array2[index] = dataInfo.GetName(ref this.array[index]);
        }
    }

    /// <summary>
    /// Direct generator copying each CAN datagram's idFormat field into an IdFormat column.
    /// </summary>
    public class CANIdFormatDirectVerticalArrayGenerator : IArrayGenerator
    {
        CANDatagram[] array;
        public CANIdFormatDirectVerticalArrayGenerator(CANDatagram[] array)
        {
            this.array = array;
        }

        /// <summary>
        /// Slots past count hold default(IdFormat), the enum value 0.
        /// </summary>
        public object CreateIndex(int cap, int count)
        {
            IdFormat[] array2 = new IdFormat[cap];
            int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int batch = count / blockSize + ((count % blockSize > 0) ? 1 : 0);
            Parallel.For(0, batch, i =>
            {
                int offset = i * blockSize;
                for (int j = offset, end = Math.Min(count, offset + blockSize); j < end; j++)
                {
                    array2[j] = array[j].idFormat;
                }
            });
            return array2;
        }

        /// <summary>
        /// The column must be the IdFormat[] built by CreateIndex; index must be valid in it and in
        /// the buffer.
        /// </summary>
        public void UpdateValue(int index, object array)
        {
            var array2 = (IdFormat[])array;
            array2[index] = this.array[index].idFormat;
        }
    }
}
