// Stands in for the host's time-sorted batch (Internal.ITimeSortedLinkedList of Internal.ITimeStamp) handed to monitoring clients.
using System.Collections;
using System.Collections.Generic;
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.Stubs.Device
{
    public class TimeStampEntry : ITimeStamp
    {
        private readonly double onlineTimestamp;
        private readonly object item;

        public TimeStampEntry(double onlineTimestamp, object item)
        {
            this.onlineTimestamp = onlineTimestamp;
            this.item = item;
        }

        /// <summary>Seconds since the online start.</summary>
        public double OnlineTimestamp
        {
            get { return onlineTimestamp; }
        }

        public object Item
        {
            get { return item; }
        }
    }

    /// <summary>
    /// Keeps the entries ordered by OnlineTimestamp (entries with equal times keep their order).
    /// </summary>
    public class TimeSortedList : ITimeSortedLinkedList
    {
        private readonly List<TimeStampEntry> entries = new List<TimeStampEntry>();

        public void Add(TimeStampEntry entry)
        {
            int index = entries.Count;
            while (index > 0 && entries[index - 1].OnlineTimestamp > entry.OnlineTimestamp)
                index--;
            entries.Insert(index, entry);
        }

        public int Count
        {
            get { return entries.Count; }
        }

        public IEnumerator<ITimeStamp> GetEnumerator()
        {
            foreach (var entry in entries)
                yield return entry;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
