/*
 * Presents a raw datagram buffer as columns, one per Property, each backed by a VerticalSupport
 * entry whose generator builds a per-row array and whose comparer orders row numbers by that
 * array. The subclass fills the property map in CreateVerticalSupport. Only one column is active
 * at a time: SetIndex builds its array and attaches it to the comparer. Add and replace events
 * from the buffer refresh the active array at the changed row before being raised again to this
 * object's subscribers. SwitchBuffer swaps in a new buffer and event source and rebuilds the map
 * and the active column.
 */
using System;
using System.Collections.Generic;
using System.Text;
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.RedBlackTree;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Common;

using Property = torneTec.BusNavigator.Monitoring.DataService.Generated.Property;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    public abstract class DataService<DatagramType, DecoderType> : IDataService<DatagramType, DecoderType>, IValueSupport, IBufferIndexedValueEventSupport, IDisposable
        where DatagramType : struct
    {
        /// <summary>
        /// Hält die aktive Bytefolge
        /// </summary>
        protected DatagramType[] rawBuffer;
        private readonly bool dynamic;

        private IIndirectComparer currentComparer;
        private IBufferIndexedValueEventSupport indexedValueEventSupport;
        /// <summary>
        /// Array built by the active column's generator; the current comparer reads it through
        /// Data, and the add and replace handlers write single rows into it.
        /// </summary>
        private object index;

        protected abstract void CreateVerticalSupport(IDictionary<Property, VerticalSupport> toFill, DatagramType[] array);
        /// <summary>
        /// Selected column; null means none is selected, though the timestamp column still backs
        /// index and the comparer.
        /// </summary>
        private Nullable<Property> currentIndex = null;
        private IDictionary<Property, VerticalSupport> verticalSupport = new Dictionary<Property, VerticalSupport>();

        /// <summary>
        /// Order matters here. decoder is stored before CreateVerticalSupport so overrides can read
        /// it through Decoder, and the map must be filled before SetIndex looks up the timestamp
        /// column. CreateVerticalSupport runs inside this base constructor, before any derived
        /// constructor body.
        /// </summary>
        public DataService(DatagramType[] rawBuffer, IBufferIndexedValueEventSupport indexedValueEventSupport, bool dynamic, DecoderType decoder, MonitoringControl.IServiceProvider serviceProvider)
        {
            this.rawBuffer = rawBuffer;
            this.dynamic = dynamic;
            this.decoder = decoder;
            this.serviceProvider = serviceProvider;
            this.indexedValueEventSupport = indexedValueEventSupport;

            RegisterEventHandlers();

            CreateVerticalSupport(verticalSupport, rawBuffer);

            SetIndex(Property.OnlineTimestamp);
        }

        public IBuffer Source
        {
            get { 
                return (IBuffer)indexedValueEventSupport;
            }
        }

        private void RegisterEventHandlers()
        {
            indexedValueEventSupport.ElementAdded += new IndexValueEventHandler(eventSupport_ElementAdded);
            indexedValueEventSupport.ElementReplaced += new IndexValueEventHandler(eventSupport_ElementReplaced);
            indexedValueEventSupport.ElementReplacing += new IndexValueEventHandler(eventSupport_ElementReplacing);
        }

        public void Dispose()
        {
            UnRegisterEventHandlers();
        }

        /// <summary>
        /// Unsubscribing with new delegates works because delegates for the same method and target
        /// compare equal.
        /// </summary>
        private void UnRegisterEventHandlers()
        {
            indexedValueEventSupport.ElementAdded -= new IndexValueEventHandler(eventSupport_ElementAdded);
            indexedValueEventSupport.ElementReplaced -= new IndexValueEventHandler(eventSupport_ElementReplaced);
            indexedValueEventSupport.ElementReplacing -= new IndexValueEventHandler(eventSupport_ElementReplacing);
        }

        void eventSupport_ElementReplacing(object sender, int index)
        {
            // The event is copied to a local so an unsubscribe between the null check and the call
            // cannot leave it null.
            IndexValueEventHandler elementReplacing = ElementReplacing;
            if (elementReplacing != null)
            {
                elementReplacing(sender, index);
            }
        }

        void eventSupport_ElementReplaced(object sender, int index)
        {
            // The ?? picks the generator that matches index, since with no column selected the
            // timestamp array is the active one. The row is refreshed before subscribers are told,
            // so comparisons they run already see the new value.
            verticalSupport[currentIndex ?? Property.OnlineTimestamp].generator.UpdateValue(index, this.index);

            IndexValueEventHandler elementReplaced = ElementReplaced;
            if (elementReplaced != null)
            {
                elementReplaced(sender, index);
            }
        }

        void eventSupport_ElementAdded(object sender, int index)
        {
            verticalSupport[currentIndex ?? Property.OnlineTimestamp].generator.UpdateValue(index, this.index);

            IndexValueEventHandler elementAdded = ElementAdded;
            if (elementAdded != null)
            {
                elementAdded(sender, index);
            }
        }

        public object SyncRoot
        {
            get
            {
                return indexedValueEventSupport.SyncRoot;
            }
        }

        public IComparer<int> GetCurrentComparer(bool inverse)
        {
            // The inverse comes from the current comparer's Inverse, so both follow the active
            // column.
            if (inverse) return CurrentInverseComparer;
            return CurrentComparer;
        }

        private IComparer<int> CurrentComparer
        {
            get { return currentComparer; }
        }

        private IComparer<int> CurrentInverseComparer
        {
            get { return currentComparer.Inverse; }
        }

        public void Clear() {
            Reset();
        }

        /// <summary>
        /// Rebuilds the active array for the current Count; SetIndex overwrites currentIndex, so
        /// the saved selection, possibly null, is put back afterwards.
        /// </summary>
        public void Reset()
        {
            var p = Indexee;
            SetIndex(p ?? Property.OnlineTimestamp);
            currentIndex = p;
        }

        public abstract IHorizontalPropertyGetter GetValueInformation(int index);
        public abstract IValueSupport GetNestedValueSupport(int index);

        public Property? Indexee
        {
            get { return currentIndex; }
            // From no selection a column is simply indexed; otherwise the old comparer's Data is
            // cleared before the switch. Setting the same value does nothing.
            set {
                if (currentIndex != value)
                {
                    if (currentIndex == null)
                    {
                        SetIndex(value.Value);
                    }
                    else if (value == null)
                    {
                        verticalSupport[currentIndex.Value].comparer.Data = null;
                        // With no column selected, the timestamp index backs the comparer; the
                        // buffer events keep updating it.
                        SetIndex(Property.OnlineTimestamp);
                        currentIndex = null;
                    }
                    else
                    {                        
                        verticalSupport[currentIndex.Value].comparer.Data = null;                        
                        SetIndex(value.Value);
                    }
                }
            }
        }

        private void SetIndex(Property p)
        {
            // The array is sized to Capacity with only the first Count rows filled, so rows added
            // later fit and are written by the event handlers; an unknown property throws
            // KeyNotFoundException from the dictionary.
            index = verticalSupport[p].generator.CreateIndex(Capacity, Count);
            currentComparer = verticalSupport[p].comparer;
            currentComparer.Data = index;
            currentIndex = p;
        }
        
        public IBufferIndexedValueEventSupport BufferIndexedValueEventSupport
        {
            get
            {
                return this;
            }
        }

        public bool IsDynamic
        {
            get {
                return dynamic;
            }
        }

        public IEnumerable<Property> Properties {
            get
            {
                return verticalSupport.Keys;
            }
        }

        /// <summary>
        /// Count is the number of filled rows reported by the event source, while Capacity is the
        /// raw buffer length.
        /// </summary>
        public int Count { 
            get {
                return indexedValueEventSupport.Count;
            }
        }

        public int Capacity
        {
            get {
                return rawBuffer.Length;
            }
        }

        public event IndexValueEventHandler ElementAdded;
        public event IndexValueEventHandler ElementReplaced;
        public event IndexValueEventHandler ElementReplacing;

        public DatagramType[] DirectAccess
        {
            get {
                return rawBuffer;
            }
            set {
            }
        }

        public void SwitchBuffer(DatagramType[] buffer, IBufferIndexedValueEventSupport indexedValueEventSupport, int count)
        {
            // The switch rebuilds the active column from the new buffer.
            SwitchBuffer(buffer, indexedValueEventSupport);
        }

        public void SwitchBuffer(DatagramType[] buffer, IBufferIndexedValueEventSupport indexedValueEventSupport)
        {            
            rawBuffer = buffer;
            // Handlers come off the old event source before the field is replaced, since
            // UnRegisterEventHandlers reads the field, and then go onto the new one.
            UnRegisterEventHandlers();
            this.indexedValueEventSupport = indexedValueEventSupport;
            RegisterEventHandlers();            

            // Entries are built over the buffer passed to CreateVerticalSupport, so the map is
            // emptied and refilled for the new buffer.
            verticalSupport.Clear();
            CreateVerticalSupport(verticalSupport, rawBuffer);
            // The active column's index and comparer belong to the old generators, so they are
            // rebuilt from the new buffer.
            Reset();
        }

        
        private DecoderType decoder;
        public DecoderType Decoder
        {
            get { return decoder; }
        }

        private readonly MonitoringControl.IServiceProvider serviceProvider;
        public MonitoringControl.IServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }

        public int Offset
        {
            get
            {
                return indexedValueEventSupport.Offset;
            }
        }
    }
}
