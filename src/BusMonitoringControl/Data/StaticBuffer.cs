using System;
using System.Collections;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.MonitoringControl.Common;
using torneTec.BusNavigator.Internal;
using System.Collections.Generic;

namespace torneTec.BusNavigator.BusMonitoringControl.Data
{
    /// <summary>
    /// Fixed-size ring of struct values. Count grows to Capacity and then stays there. In
    /// Continuous mode a full buffer overwrites its oldest slot at the cursor, and in Static mode
    /// it refuses new items.
    /// </summary>
    public class StaticBuffer<T> : IIndexable<T>, IBuffer, ICloneable, ISessionInfo, IBufferIndexedValueEventSupport
        where T : struct
    {
        private int count;
        /// <summary>
        /// Next slot to write, always in [0, Capacity). Once the buffer is full, it is also the
        /// index of the oldest element.
        /// </summary>
        private int cursor;
        private T[] items;
        private readonly object syncRoot;

        public StaticBuffer(int initialCapacity)
        {
            items = new T[initialCapacity];
            count = 0;
            cursor = 0;
            // Without an external lock object, the buffer locks on its own array's SyncRoot.
            syncRoot = items.SyncRoot;
        }

        /// <summary>
        /// Passing a shared syncroot lets several buffers, or a buffer and its owner, be guarded by
        /// one lock.
        /// </summary>
        public StaticBuffer(int initialCapacity, object syncroot)
        {
            items = new T[initialCapacity];
            count = 0;
            cursor = 0;
            this.syncRoot = syncroot;
        }

        public BufferMode Mode
        {
            get
            {
                lock (SyncRoot)
                {
                    return mode;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    mode = value;
                }
            }
        }

        public bool IsFull
        {
            // This reads count and Capacity without taking the lock for count. Add calls it while
            // already holding the lock, which the reentrant Monitor allows.
            get { return count == Capacity; }
        }

        public int Capacity
        {
            get
            {
                lock (SyncRoot)
                {
                    return items.Length;
                }
            }

        }


        /// <summary>
        /// Number of items in the buffer. Typically this is the minimum of 
        /// Added items so far and capacity in non-continous buffers.
        /// In continous buffers Count continously increases until it reaches
        /// the capacity.
        /// </summary>
        public int Count
        {
            get
            {
                lock (SyncRoot)
                {
                    return count;
                }
            }
        }

        public object SyncRoot
        {
            get
            {
                return syncRoot;
            }
        }

        /// <summary>
        /// Sets count and the next write position directly, with no change to the items, so the
        /// caller must keep count within [0, Capacity] and cursor within [0, Capacity).
        /// </summary>
        public void AdjustCount(int count, int cursor)
        {
            lock(SyncRoot)
            {
                this.count = count;
                this.cursor = cursor;
            }
        }

        /// <summary>
        /// Add an item at the end of the buffer.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>True iff buffering is allowed and the item has been added</returns>
        public bool Add(T item)
        {
            var fullEvent = false;
            lock (SyncRoot)
            {
                // Static mode stops at the first full pass. Only Continuous mode reaches the
                // overwrite branch below.
                if (mode == BufferMode.Fix)
                {
                    // In static mode the buffer does not shift ...
                    if (count == items.Length)
                    {
                        // We ignore new items once an item has been written to all 
                        // locations.
                        return false;
                    }
                }

                if (IsFull)
                {
                    // Buffer is full, overwrite cursor pos and increment and set cursor to zero if > length
                    // Notify client before and after changing a value.
                    InvokeElementReplacing(cursor);
                    // The Replacing and Replaced handlers run inside the lock, so they see the
                    // slot before and after the write, and no other Add can interleave.
                    items[cursor] = item;
                    InvokeElementReplaced(cursor);
                    cursor = (cursor + 1) % items.Length;
                }
                else
                {
                    // We still have empty slot, so we just overwrite the first free slot ...
                    // Notify client after the value is written but before cursor is increased
                    items[cursor] = item;
                    // A handler sees the new value at this index but the old count. Count becomes
                    // one higher only after the handler returns.
                    InvokeElementAdded(cursor);
                    cursor = (cursor + 1) % items.Length;
                    count++;
                    // Full is raised only on the transition to full, never again on later
                    // overwrites.
                    if (IsFull)
                    {
                        fullEvent = true;
                    }
                }
            }
            // outside lock
            if (fullEvent)
            {
                // Full is raised after the lock is released, so its handlers can take other locks
                // without deadlocking against Add.
                InvokeFull(EventArgs.Empty);
            }
            return true;
        }

        public T[] Items
        {
            get
            {
                // Returns the live array, not a copy. Index 0 is not the oldest entry once the
                // buffer has wrapped; use StartPosition.
                return items;
            }
        }

        /// <summary>
        /// Event called for each element added until buffer is full.
        /// </summary>
        public event IndexValueEventHandler ElementAdded;

        /// <summary>
        /// Event called AFTER a value has been replaced in the 
        /// index data array and before the Eventhandler is called.
        /// </summary>
        public event IndexValueEventHandler ElementReplaced;

        /// <summary>
        /// Event called BEFORE a value has been replaced in the 
        /// index data array and before the Eventhandler is called.
        /// </summary>
        public event IndexValueEventHandler ElementReplacing;

        /// <summary>
        /// Get the oldest element in the list (smallest index into items).
        /// </summary>
        /// <remarks>
        /// Used to repopulate a buffer and maintain its chronology.
        /// Eg. in StaticStaticBufferBridge or workspace loading process.
        /// </remarks>
        public int StartPosition
        {
            get
            {
                if(!IsFull)
                {
                    return 0;
                }
                else
                {
                    // Example: with Capacity 4, after 6 adds the cursor is 2, so the chronological
                    // order is 2, 3, 0, 1.
                    return cursor % this.Capacity;
                }
            }
        }

        /// <summary>
        /// This runs without the lock and leaves the items array untouched. Old values remain until
        /// overwritten, but Count hides them.
        /// </summary>
        public void Clear()
        {
            count = 0;
            cursor = 0;
            monitorOffset = double.NaN;
            daqOffset = double.NaN;
        }

        public object Clone()
        {
            // MemberwiseClone copies the event delegates too, so the clone notifies the same
            // subscribers.
            var result = (StaticBuffer<T>)MemberwiseClone();
            result.items = new T[Capacity];
            Array.Copy(items, result.items, items.Length);
            result.monitorOffset = monitorOffset;
            result.daqOffset = daqOffset;
            result.count = count;
            result.cursor = cursor;
            result.mode = mode;
            // The events list instance is shared, so SetEvents on either buffer also clears and
            // refills the other's list.
            result.events = events;
            
            // shallow copy of events list
            return result;
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Called when buffer has completely filled with data (instead of first element added).
        /// </summary>
        public event EventHandler Full;

        private double daqOffset = double.NaN;

        private double monitorOffset = double.NaN;

        public double MonitorOffset
        {
            get { return monitorOffset; }
            set { monitorOffset = value; }
        }

        public double DAQOffset
        {
            get { return daqOffset; }
            set { daqOffset = value; }
        }

        private DateTime onlineStart = DateTime.MinValue;
        
        private IList<IMonitoringEvent> events = new List<IMonitoringEvent>();

        private BufferMode mode = BufferMode.Continuous;

        public DateTime OnlineStart
        {
            get { return onlineStart; }
        }

        public IEnumerable<IMonitoringEvent> Events
        {
            get { return events; }
        }

        /// <summary>
        /// The offsets reset to NaN first, so a missing start event leaves that offset as NaN.
        /// onlineStart is not reset and keeps its previous value. If a type appears several times,
        /// the last one wins.
        /// </summary>
        public void SetEvents(IEnumerable<IMonitoringEvent> events)
        {
            monitorOffset = double.NaN;
            daqOffset = double.NaN;
            this.events.Clear();
            foreach (var monitoringEvent in events)
            {
                this.events.Add(monitoringEvent);
                if (monitoringEvent.EventType == MonitoringEventType.ServerMonitoringStart)
                    monitorOffset = monitoringEvent.OnlineTimestamp;
                if (monitoringEvent.EventType == MonitoringEventType.ServerDaqStart)
                    daqOffset = monitoringEvent.OnlineTimestamp;
                if (monitoringEvent.EventType == MonitoringEventType.ServerOnlineStart)
                    onlineStart = monitoringEvent.OnlineDateTime;
            } 
        }

        private void InvokeElementAdded(int index)
        {
            var handler = ElementAdded;
            if (handler != null)
            {
                handler(this, index);
            }
        }

        private void InvokeElementReplaced(int index)
        {
            var handler = ElementReplaced;
            if (handler != null)
            {
                handler(this, index);
            }
        }

        private void InvokeElementReplacing(int index)
        {
            var handler = ElementReplacing;
            if (handler != null)
            {
                handler(this, index);
            }
        }

        public void InvokeFull(EventArgs e)
        {
            var handler = Full;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region Implementation of IBuffer
        /// <summary>
        /// This is the physical index of the oldest element, 0 until the first wrap. It is the same
        /// value as StartPosition.
        /// </summary>
        public int Offset
        {
            get
            {
                if (IsFull)
                {
                    return cursor;
                }
                return 0;
            }
        }
        #endregion
    }
}
