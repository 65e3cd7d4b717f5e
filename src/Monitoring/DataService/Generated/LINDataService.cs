/*
 * Turns an array of LIN datagrams into per-property columns and per-row value lookups.
 * LINDataService fills a Property-keyed map with VerticalSupport entries, each pairing a comparer
 * picked for the column's value type with an IArrayGenerator that builds the column; row access
 * goes through LINHorizontalPropertyGetter. Direct generators copy a field from each datagram,
 * while virtual ones ask the decoder for a computed value. Every generator shown works the same
 * way: CreateIndex fills a new array of length cap for the first count datagrams in parallel
 * blocks, and UpdateValue later recomputes one slot of that array. The FLX_PDU and CAN generators
 * apply this to other datagram and decoder types.
 */
using System.Collections.Generic;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;


namespace torneTec.BusNavigator.Monitoring.DataService.Generated
{
    /// <summary>
    /// Binds the generic DataService to LINDatagram. MyDecoder must be an ILINDatagramDecoder so
    /// that the virtual columns can call its Get methods. The class stays abstract, so a concrete
    /// subclass fixes the decoder type.
    /// </summary>
    public abstract class LINDataService<MyDecoder> : DataService<LINDatagram, MyDecoder>
        where MyDecoder : ILINDatagramDecoder
    {
        /// <summary>
        /// Adds no state of its own. The raw buffer, event support, dynamic flag, decoder and
        /// service provider all go to the base DataService, and the overrides below read them back
        /// through rawBuffer and Decoder.
        /// </summary>
        public LINDataService(LINDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool dynamic, MyDecoder decoder, IServiceProvider serviceProvider)
            : base(rawBuffer, eventSupport, dynamic, decoder, serviceProvider)
        {
        }

        /// <summary>
        /// Registers one VerticalSupport per LIN property in toFill, 26 in all: 13 direct columns
        /// read from datagram fields, then 13 virtual columns computed by the decoder. Each
        /// generator keeps a reference to array rather than a copy, so the columns it builds later
        /// reflect the array's contents at that time.
        /// </summary>
        protected override void CreateVerticalSupport(IDictionary<Property, VerticalSupport> toFill,  LINDatagram[] array)
        {
            // Direct generators only copy one field of each datagram and need no decoder, as
            // LINEventSubIDDirectVerticalArrayGenerator and
            // LINDataLengthCodeDirectVerticalArrayGenerator below show.
            IArrayGenerator idGenerator = new LINIdDirectVerticalArrayGenerator(array); 
            // Id is compared through Select<byte>, the same selector used for ControllerID,
            // DataLengthCode and Checksum.
            IIndirectComparer idComparer = IndirectComparerSelector.Select<byte>();

            // Assigning through the indexer adds the key or replaces an existing entry. Calling
            // this method again on the same dictionary therefore overwrites entries, where Add
            // would throw on a duplicate key.
            toFill[Property.Id] = new VerticalSupport(idComparer, idGenerator);
            IArrayGenerator controllerIDGenerator = new LINControllerIDDirectVerticalArrayGenerator(array); 
            IIndirectComparer controllerIDComparer = IndirectComparerSelector.Select<byte>();

            toFill[Property.ControllerID] = new VerticalSupport(controllerIDComparer, controllerIDGenerator);
            IArrayGenerator dataLengthCodeGenerator = new LINDataLengthCodeDirectVerticalArrayGenerator(array); 
            IIndirectComparer dataLengthCodeComparer = IndirectComparerSelector.Select<byte>();

            toFill[Property.DataLengthCode] = new VerticalSupport(dataLengthCodeComparer, dataLengthCodeGenerator);
            IArrayGenerator directionGenerator = new LINDirectionDirectVerticalArrayGenerator(array); 
            // Enum-valued columns get their comparer from EnumSelect instead of Select. These are
            // Direction, EventID, EventSubID, FrameStatus and ChecksumMode here, and Color and
            // Type among the virtual columns.
            IIndirectComparer directionComparer = IndirectComparerSelector.EnumSelect<Direction>();

            toFill[Property.Direction] = new VerticalSupport(directionComparer, directionGenerator);
            IArrayGenerator eventIDGenerator = new LINEventIDDirectVerticalArrayGenerator(array); 
            IIndirectComparer eventIDComparer = IndirectComparerSelector.EnumSelect<EventID>();

            toFill[Property.EventID] = new VerticalSupport(eventIDComparer, eventIDGenerator);
            IArrayGenerator eventSubIDGenerator = new LINEventSubIDDirectVerticalArrayGenerator(array); 
            IIndirectComparer eventSubIDComparer = IndirectComparerSelector.EnumSelect<EventIDDetail>();

            toFill[Property.EventSubID] = new VerticalSupport(eventSubIDComparer, eventSubIDGenerator);
            IArrayGenerator onlineTimestampGenerator = new LINOnlineTimestampDirectVerticalArrayGenerator(array); 
            // The stored timing fields (OnlineTimestamp, ApplicationTimestamp and Deltatime) are
            // all compared as doubles.
            IIndirectComparer onlineTimestampComparer = IndirectComparerSelector.Select<double>();

            toFill[Property.OnlineTimestamp] = new VerticalSupport(onlineTimestampComparer, onlineTimestampGenerator);
            IArrayGenerator applicationTimestampGenerator = new LINApplicationTimestampDirectVerticalArrayGenerator(array); 
            IIndirectComparer applicationTimestampComparer = IndirectComparerSelector.Select<double>();

            toFill[Property.ApplicationTimestamp] = new VerticalSupport(applicationTimestampComparer, applicationTimestampGenerator);
            IArrayGenerator deltatimeGenerator = new LINDeltatimeDirectVerticalArrayGenerator(array); 
            IIndirectComparer deltatimeComparer = IndirectComparerSelector.Select<double>();

            toFill[Property.Deltatime] = new VerticalSupport(deltatimeComparer, deltatimeGenerator);
            IArrayGenerator rawBytesGenerator = new LINRawBytesDirectVerticalArrayGenerator(array); 
            // RawBytes holds a byte array per datagram, so its comparer comes from
            // ArraySelect<byte> rather than Select<byte>.
            IIndirectComparer rawBytesComparer = IndirectComparerSelector.ArraySelect<byte>();

            toFill[Property.RawBytes] = new VerticalSupport(rawBytesComparer, rawBytesGenerator);
            IArrayGenerator frameStatusGenerator = new LINFrameStatusDirectVerticalArrayGenerator(array); 
            IIndirectComparer frameStatusComparer = IndirectComparerSelector.EnumSelect<FrameStatus>();

            toFill[Property.FrameStatus] = new VerticalSupport(frameStatusComparer, frameStatusGenerator);
            IArrayGenerator checksumGenerator = new LINChecksumDirectVerticalArrayGenerator(array); 
            IIndirectComparer checksumComparer = IndirectComparerSelector.Select<byte>();

            toFill[Property.Checksum] = new VerticalSupport(checksumComparer, checksumGenerator);
            IArrayGenerator checksumModeGenerator = new LINChecksumModeDirectVerticalArrayGenerator(array); 
            IIndirectComparer checksumModeComparer = IndirectComparerSelector.EnumSelect<ChecksumMode>();

            toFill[Property.ChecksumMode] = new VerticalSupport(checksumModeComparer, checksumModeGenerator);
            // The decoder is read once from the Decoder property, and that same instance is handed
            // to every virtual generator. The virtual generators shown call it from Parallel.For
            // workers inside CreateIndex, so its Get methods must tolerate concurrent calls.
            MyDecoder decoder = Decoder;

            // Virtual generators keep the array and the decoder, and compute each value through a
            // decoder method whenever a column is built or a slot is updated.
            // LINDatabaseNameVirtualVerticalArrayGenerator below shows the pattern.
            IArrayGenerator blocksetTypeGenerator = new LINBlocksetTypeVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer blocksetTypeComparer = IndirectComparerSelector.Select<string>();

            toFill[Property.BlocksetType] = new VerticalSupport(blocksetTypeComparer, blocksetTypeGenerator);
            IArrayGenerator nameGenerator = new LINNameVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer nameComparer = IndirectComparerSelector.Select<string>();

            toFill[Property.Name] = new VerticalSupport(nameComparer, nameGenerator);
            IArrayGenerator controllerNameGenerator = new LINControllerNameVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer controllerNameComparer = IndirectComparerSelector.Select<string>();

            toFill[Property.ControllerName] = new VerticalSupport(controllerNameComparer, controllerNameGenerator);
            IArrayGenerator colorGenerator = new LINColorVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer colorComparer = IndirectComparerSelector.EnumSelect<DisplayColor>();

            toFill[Property.Color] = new VerticalSupport(colorComparer, colorGenerator);
            IArrayGenerator identifierGenerator = new LINIdentifierVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer identifierComparer = IndirectComparerSelector.Select<LIN_Identifier>();

            toFill[Property.Identifier] = new VerticalSupport(identifierComparer, identifierGenerator);
            IArrayGenerator databaseIDGenerator = new LINDatabaseIDVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            // DatabaseID is the only column compared as int.
            IIndirectComparer databaseIDComparer = IndirectComparerSelector.Select<int>();

            toFill[Property.DatabaseID] = new VerticalSupport(databaseIDComparer, databaseIDGenerator);
            IArrayGenerator databaseNameGenerator = new LINDatabaseNameVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer databaseNameComparer = IndirectComparerSelector.Select<string>();

            toFill[Property.DatabaseName] = new VerticalSupport(databaseNameComparer, databaseNameGenerator);
            IArrayGenerator typeGenerator = new LINTypeVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer typeComparer = IndirectComparerSelector.EnumSelect<LINType>();

            toFill[Property.Type] = new VerticalSupport(typeComparer, typeGenerator);
            IArrayGenerator monitorTimestampGenerator = new LINMonitorTimestampVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer monitorTimestampComparer = IndirectComparerSelector.Select<double>();

            toFill[Property.MonitorTimestamp] = new VerticalSupport(monitorTimestampComparer, monitorTimestampGenerator);
            IArrayGenerator measurementTimestampGenerator = new LINMeasurementTimestampVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer measurementTimestampComparer = IndirectComparerSelector.Select<double>();

            toFill[Property.MeasurementTimestamp] = new VerticalSupport(measurementTimestampComparer, measurementTimestampGenerator);
            IArrayGenerator iconNameGenerator = new LINIconNameVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer iconNameComparer = IndirectComparerSelector.Select<string>();

            toFill[Property.IconName] = new VerticalSupport(iconNameComparer, iconNameGenerator);
            IArrayGenerator dateGenerator = new LINDateVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            // Date and Time both hold System.DateTime values, so each gets its own comparer from
            // Select<System.DateTime>.
            IIndirectComparer dateComparer = IndirectComparerSelector.Select<System.DateTime>();

            toFill[Property.Date] = new VerticalSupport(dateComparer, dateGenerator);
            IArrayGenerator timeGenerator = new LINTimeVirtualVerticalArrayGenerator<MyDecoder> (array, decoder);
            IIndirectComparer timeComparer = IndirectComparerSelector.Select<System.DateTime>();

            toFill[Property.Time] = new VerticalSupport(timeComparer, timeGenerator);
            
            
        }

        /// <summary>
        /// Gives row access by wrapping the datagram at index together with the decoder, so callers
        /// can fetch any property of that one row. index must lie within rawBuffer or the array
        /// access throws.
        /// </summary>
        public override IHorizontalPropertyGetter GetValueInformation(int index)
        {
            // The datagram is passed by ref straight from rawBuffer, and the getter stores it in
            // its data field. Every later GetValue reads from that field.
            return new LINHorizontalPropertyGetter (ref rawBuffer[index], Decoder);
        }
    }
    
    /// <summary>
    /// Row-wise counterpart to the column generators: it answers property queries for one datagram.
    /// Stored fields are read directly, and computed properties are routed to the decoder on every
    /// call, with no caching.
    /// </summary>
    public class LINHorizontalPropertyGetter : IHorizontalPropertyGetter {
        /// <summary>
        /// The datagram this getter answers for, assigned once in the constructor.
        /// </summary>
        private LINDatagram data;
        /// <summary>
        /// Decoder for the computed properties. It is typed as the interface rather than MyDecoder,
        /// so any ILINDatagramDecoder can be passed.
        /// </summary>
        private ILINDatagramDecoder decoder;
        
        public LINHorizontalPropertyGetter (ref LINDatagram data, ILINDatagramDecoder decoder)
        {
            this.decoder = decoder;
            this.data = data;
        }

        /// <summary>
        /// Returns the value boxed as object, so the caller must know the runtime type for p. For
        /// example, DatabaseName yields a string, matching the string[] column built by its
        /// generator.
        /// </summary>
        public object GetValue(Property p)
        {
            switch (p)
            {
              // The first thirteen cases return datagram fields as stored, the same set of
              // properties the direct columns cover.
              case Property.Id:
                    return data.id;

              case Property.ControllerID:
                    return data.controllerID;

              case Property.DataLengthCode:
                    return data.dataLengthCode;

              case Property.Direction:
                    return data.direction;

              case Property.EventID:
                    return data.eventID;

              case Property.EventSubID:
                    return data.eventSubID;

              case Property.OnlineTimestamp:
                    return data.onlineTimestamp;

              case Property.ApplicationTimestamp:
                    return data.applicationTimestamp;

              case Property.Deltatime:
                    return data.deltatime;

              case Property.RawBytes:
                    return data.rawBytes;

              case Property.FrameStatus:
                    return data.frameStatus;

              case Property.Checksum:
                    return data.checksum;

              case Property.ChecksumMode:
                    return data.checksumMode;

              // From here on, each case calls the decoder with the stored datagram, so the value
              // is recomputed on every GetValue call.
              case Property.BlocksetType:
                    return decoder.GetBlocksetType(ref data);

              case Property.Name:
                    return decoder.GetName(ref data);

              case Property.ControllerName:
                    return decoder.GetControllerName(ref data);

              case Property.Color:
                    return decoder.GetColor(ref data);

              case Property.Identifier:
                    return decoder.GetIdentifier(ref data);

              case Property.DatabaseID:
                    return decoder.GetDatabaseID(ref data);

              case Property.DatabaseName:
                    return decoder.GetDatabaseName(ref data);

              // This is the decoder's GetType taking a LINDatagram, not object.GetType. It yields
              // the LINType value that the Type column also holds.
              case Property.Type:
                    return decoder.GetType(ref data);

              case Property.MonitorTimestamp:
                    return decoder.GetMonitorTimestamp(ref data);

              case Property.MeasurementTimestamp:
                    return decoder.GetMeasurementTimestamp(ref data);

              case Property.IconName:
                    return decoder.GetIconName(ref data);

              case Property.Date:
                    return decoder.GetDate(ref data);

              case Property.Time:
                    return decoder.GetTime(ref data);
            }
            // Any Property not handled by a case above falls through to null rather than throwing.
            return null;
        }
    }

    /// <summary>
    /// Builds the LIN DatabaseName column as a string array, with one decoder lookup per datagram.
    /// </summary>
    public class LINDatabaseNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: ILINDatagramDecoder {
         
        /// <summary>
        /// Source datagrams. Only the reference is kept, so UpdateValue sees elements written into
        /// this same array later.
        /// </summary>
        private LINDatagram[] array;
        /// <summary>
        /// Decoder whose GetDatabaseName runs on several threads at once during CreateIndex.
        /// </summary>
        private Decoder dataInfo;

        public LINDatabaseNameVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        /// <summary>
        /// cap sets the length of the result and count sets how many leading datagrams are decoded.
        /// count must not exceed cap or the source length. Slots from count to cap - 1 stay null,
        /// and with count 0 no block runs, so an all-null array of length cap comes back.
        /// </summary>
        public object CreateIndex(int cap, int count) {
            string[] array2  = new string[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            // This is the ceiling of count / blockSize. With a block size of 4 and count 10,
            // blockCount is 2 + 1 = 3, covering indices 0–3, 4–7 and 8–9. With count 8 the
            // remainder is 0, so blockCount stays 2.
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			// Blocks write disjoint ranges of array2, so the workers need no locking. Parallel.For
			// returns only after every block has run, so array2 is complete before it is returned.
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                // Clamps the last block to count; in the example above, 8 + 4 = 12 becomes 10.
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    // ref passes the array element itself, so the decoder reads it in place. The
                    // result lands at the same index j, keeping the column aligned with the source
                    // rows.
                    array2[j] = dataInfo.GetDatabaseName(ref array[j]);
                }
            });
            // The column is returned as object, and callers cast it back to string[], as
            // UpdateValue does.
            return array2;
        }

        /// <summary>
        /// Recomputes one slot after the datagram at index changes. array must be the string[] this
        /// generator's CreateIndex returned, and index must lie within both that array and the
        /// source.
        /// </summary>
        public void UpdateValue(int index, object array) {
            var array2 = (string[])array;
            // this.array is the datagram source, while the parameter named array is the column
            // being updated.
            array2[index] = dataInfo.GetDatabaseName(ref this.array[index]);
        }
    }



    /// <summary>
    /// Same scheme for FLX_PDU datagrams: OnlineTimestamp comes from the decoder's
    /// GetOnlineTimestamp, giving a double column whose slots beyond count stay 0.
    /// </summary>
    public class  FLX_PDUOnlineTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
         
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public  FLX_PDUOnlineTimestampVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object  CreateIndex(int cap, int count) {
            double[] array2  = new double[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetOnlineTimestamp(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetOnlineTimestamp(ref this.array[index]);
        }
    }



    /// <summary>
    /// FLX_PDU Name column, holding strings from the decoder. It is built and updated like the
    /// DatabaseName column above.
    /// </summary>
    public class  FLX_PDUNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
         
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public  FLX_PDUNameVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object  CreateIndex(int cap, int count) {
            string[] array2  = new string[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetName(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (string[])array;
            array2[index] = dataInfo.GetName(ref this.array[index]);
        }
    }



    /// <summary>
    /// CycleCount is held as one byte per FLX_PDU datagram, so slots beyond count hold 0.
    /// </summary>
    public class  FLX_PDUCycleCountVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
         
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public  FLX_PDUCycleCountVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object  CreateIndex(int cap, int count) {
            byte[] array2  = new byte[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetCycleCount(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (byte[])array;
            array2[index] = dataInfo.GetCycleCount(ref this.array[index]);
        }
    }



    /// <summary>
    /// FLX_PDU ClusterName column, holding strings from the decoder, with slots beyond count left
    /// null.
    /// </summary>
    public class  FLX_PDUClusterNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
         
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public  FLX_PDUClusterNameVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object  CreateIndex(int cap, int count) {
            string[] array2  = new string[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetClusterName(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (string[])array;
            array2[index] = dataInfo.GetClusterName(ref this.array[index]);
        }
    }
 

    /// <summary>
    /// CAN Time column of DateTime values from the decoder. Slots beyond count keep
    /// default(DateTime).
    /// </summary>
    public class CANTimeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: ICANDatagramDecoder {
         
        private CANDatagram[] array;
        private Decoder dataInfo;

        public CANTimeVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object CreateIndex(int cap, int count) {
            System.DateTime[] array2  = new System.DateTime[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetTime(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (System.DateTime[])array;
            array2[index] = dataInfo.GetTime(ref this.array[index]);
        }
    }

    /// <summary>
    /// CAN counterpart of the LIN DatabaseName generator, with the same cap, count and threading
    /// rules.
    /// </summary>
    public class CANDatabaseNameVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: ICANDatagramDecoder {
         
        private CANDatagram[] array;
        private Decoder dataInfo;

        public CANDatabaseNameVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object CreateIndex(int cap, int count) {
            string[] array2  = new string[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetDatabaseName(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (string[])array;
            array2[index] = dataInfo.GetDatabaseName(ref this.array[index]);
        }
    }

    /// <summary>
    /// CAN Color column of DisplayColor values. Slots beyond count hold the enum's zero value.
    /// </summary>
    public class CANColorVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: ICANDatagramDecoder {
         
        private CANDatagram[] array;
        private Decoder dataInfo;

        public CANColorVirtualVerticalArrayGenerator(CANDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object CreateIndex(int cap, int count) {
            DisplayColor[] array2  = new DisplayColor[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetColor(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (DisplayColor[])array;
            array2[index] = dataInfo.GetColor(ref this.array[index]);
        }
    }
    
    /// <summary>
    /// LIN Time column registered by CreateVerticalSupport, filled with DateTime values from the
    /// decoder's GetTime.
    /// </summary>
    public class LINTimeVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: ILINDatagramDecoder {
         
        private LINDatagram[] array;
        private Decoder dataInfo;

        public LINTimeVirtualVerticalArrayGenerator(LINDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object CreateIndex(int cap, int count) {
            System.DateTime[] array2  = new System.DateTime[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetTime(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (System.DateTime[])array;
            array2[index] = dataInfo.GetTime(ref this.array[index]);
        }
    }


   

 

  

    /// <summary>
    /// Direct column that copies eventSubID from each datagram without the decoder. Its element
    /// type is EventIDDetail, matching the EnumSelect&lt;EventIDDetail&gt; comparer registered for
    /// EventSubID.
    /// </summary>
    public class LINEventSubIDDirectVerticalArrayGenerator : IArrayGenerator {
         private LINDatagram[] array;

        public LINEventSubIDDirectVerticalArrayGenerator(LINDatagram[] array) {
            this.array = array;

        }
        public object CreateIndex(int cap, int count) {
            torneTec.BusNavigator.Monitoring.DataService.Data.EventIDDetail[] array2  = new torneTec.BusNavigator.Monitoring.DataService.Data.EventIDDetail[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    // Inside this lambda, array is the field holding the source datagrams, since
                    // only UpdateValue declares a parameter with that name.
                    array2[j] = array[j].eventSubID;
                }
            });
            return array2;
        }

        /// <summary>
        /// Refreshes one slot from the datagram's current eventSubID.
        /// </summary>
        public void UpdateValue(int index, object array) {
            var array2 = (torneTec.BusNavigator.Monitoring.DataService.Data.EventIDDetail[])array;
            array2[index] = this.array[index].eventSubID;
        }
    }

    /// <summary>
    /// Direct byte column holding each datagram's dataLengthCode, registered for
    /// Property.DataLengthCode.
    /// </summary>
    public class LINDataLengthCodeDirectVerticalArrayGenerator : IArrayGenerator {
         private LINDatagram[] array;

        public LINDataLengthCodeDirectVerticalArrayGenerator(LINDatagram[] array) {
            this.array = array;

        }
        public object CreateIndex(int cap, int count) {
            byte[] array2  = new byte[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = array[j].dataLengthCode;
                }
            });
            return array2;
        }
        public void UpdateValue(int index, object array) {
            // The cast throws InvalidCastException unless array is the byte[] this generator's
            // CreateIndex returned.
            byte[] arrayTyped = (byte[])array;
            arrayTyped[index] = this.array[index].dataLengthCode;
        }
    }
	
	 

   
 
 

    /// <summary>
    /// FLX_PDU MonitorTimestamp column of doubles from the decoder, built in parallel blocks like
    /// the others.
    /// </summary>
    public class FLX_PDUMonitorTimestampVirtualVerticalArrayGenerator<Decoder> : IArrayGenerator where Decoder: IFLX_PDUDatagramDecoder {
         
        private FLX_PDUDatagram[] array;
        private Decoder dataInfo;

        public FLX_PDUMonitorTimestampVirtualVerticalArrayGenerator(FLX_PDUDatagram[] array, Decoder dataInfo) {
            this.array = array;
            this.dataInfo = dataInfo;
        }
        public object CreateIndex(int cap, int count) {
            double[] array2  = new double[cap];
            const int blockSize = MonitoringConstants.PARALLEL_BLOCK_SIZE;
            int blockCount = (count / blockSize) + ((count % blockSize) > 0 ? 1 : 0);
			System.Threading.Tasks.Parallel.For(0,blockCount, (int i) => {
                // ... and start processesing the events of the block
                int indexStart = i * blockSize;
                int indexEnd  = System.Math.Min(count, indexStart + blockSize);
                for(int j =  indexStart;  j < indexEnd ;j++) {
                    array2[j] = dataInfo.GetMonitorTimestamp(ref array[j]);
                }
            });
            return array2;
        }

        public void UpdateValue(int index, object array) {
            var array2 = (double[])array;
            array2[index] = dataInfo.GetMonitorTimestamp(ref this.array[index]);
        }
    }
}
