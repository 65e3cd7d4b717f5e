/*
 * Holds shared filter rules for CAN, LIN and FlexRay PDU datagrams, plus static helpers that move
 * log files into and out of fixed arrays. The arrays back StaticBuffer instances and are used as
 * ring buffers. Loading parses the file, writes frames round-robin into the array, and in a
 * finally block fixes the buffer's count and position and stores the collected events. Saving
 * walks the array from the buffer's start position with wrap-around.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;


using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Loader;
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem
{
    public static class FilterHelper
    {
        /// <summary>
        /// Each rule pairs a predicate over a datagram passed by ref with a set of properties. This
        /// one matches CAN error frames for the identifier, database and Id format columns.
        /// </summary>
        public static readonly IFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram> CANErrorFrameRule =
            new NegativeFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram>((ref torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram d) => {
                return d.frameType == torneTec.BusNavigator.Monitoring.DataService.Data.CANFrameType.CAN_ERROR;
            }, new HashSet<Property>() { Property.Id,Property.Identifier,Property.DatabaseID,Property.DatabaseName,Property.IdFormat});
        public static readonly IFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram> CANStatusFrameRule =
            new NegativeFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram>((ref torneTec.BusNavigator.Monitoring.DataService.Data.CANDatagram d) =>
            {
                return d.frameType == torneTec.BusNavigator.Monitoring.DataService.Data.CANFrameType.CAN_STATUS;
            }, new HashSet<Property>() { Property.Id, Property.Identifier, Property.DatabaseID, Property.DatabaseName, Property.IdFormat });
        /// <summary>
        /// Same property set as the CAN rules, matched on LIN Event frames.
        /// </summary>
        public static readonly IFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.LINDatagram> LINEventFrameRule =
            new NegativeFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.LINDatagram>((ref torneTec.BusNavigator.Monitoring.DataService.Data.LINDatagram d) =>
            {
                return d.frameType == torneTec.BusNavigator.Monitoring.DataService.Data.LINFrameType.Event;
            }, new HashSet<Property>() { Property.Id, Property.Identifier, Property.DatabaseID, Property.DatabaseName, Property.IdFormat});
        public static readonly IFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.FLX_PDUDatagram> FLXPDUSubRule =
            new PositiveFilterRule<torneTec.BusNavigator.Monitoring.DataService.Data.FLX_PDUDatagram>((ref torneTec.BusNavigator.Monitoring.DataService.Data.FLX_PDUDatagram d) =>
            {
                // The predicate accepts every PDU datagram, so this positive rule applies to its
                // name, raw bytes, type, icon and data length code for all of them.
                return true;
            }, new HashSet<Property>() { Property.Name,Property.RawBytes,Property.Type,Property.IconName
            ,Property.DataLengthCode});
        public static PropertyFilter<T> CreatePropertyFilter<T>(IHorizontalPropertyGetter g, ref T t, params IFilterRule<T>[] rules)
        {
            // The params array is copied into a new list, so later changes to the caller's array
            // do not reach the filter.
            return new PropertyFilter<T>(g, ref t, new List<IFilterRule<T>>(rules));
        }
    }
    
    class CommonKernelBuilder
    {
        internal static void LoadLogFile<T>(IBuffer buffer,ISessionInfo info,T[] array, string fileName, int sectionIndex) where T : struct
        {
            torneTec.BusNavigator.MonitoringControl.Loader.LogFileLoader<T> loader = new torneTec.BusNavigator.MonitoringControl.Loader.LogFileLoader<T>();
            // When parsing fails, nothing is touched; the buffer is not even cleared.
            if (loader.ParseLogFile(fileName))
            {
                buffer.Clear();
                // The buffer's Capacity bounds the writes, so array must hold at least Capacity
                // elements.
                int maySaveCount = buffer.Capacity;
                int counter = 0;
                bool isCircled = false;
                IList<IMonitoringEvent> events = new List<IMonitoringEvent>();
                try
                {
                    // Events found while reading frames are gathered through the list passed to
                    // FramesRequest and stored once loading ends.
                    foreach (var d in loader.FramesRequest(maySaveCount,events,sectionIndex))
                    {
                        array[counter++] = d;
                        // The write index wraps to 0 at capacity. With capacity 4 and six frames,
                        // indices 0,1,2,3,0,1 are written and counter ends at 2 with isCircled
                        // set.
                        if (counter == maySaveCount)
                        {
                            counter %= maySaveCount;
                            isCircled = true;
                        }
                    }
                }
                finally
                {
                    ((StaticBuffer<T>)buffer).AdjustCount((isCircled ? maySaveCount : counter), counter);
                    info.SetEvents(events);
                }
            }
        }
        /// <summary>
        /// Loads frames of type A and expands each through the converter into zero or more B items.
        /// Each array is a separate ring with its own counter and wrap flag.
        /// </summary>
        internal static void LoadLogFile<A, B, C>(IBuffer buffer,IBuffer buffer2,ISessionInfo info, A[] array, B[] array2, string fileName, C converter, int sectionIndex)
            where A : struct
            where B : struct
            where C : INConverter<A, B>
        {
            torneTec.BusNavigator.MonitoringControl.Loader.LogFileLoader<A> loader = new torneTec.BusNavigator.MonitoringControl.Loader.LogFileLoader<A>();
            if (loader.ParseLogFile(fileName))
            {
                buffer.Clear();
                buffer2.Clear();
                // Unlike the single-buffer overload, the limits here are the array lengths rather
                // than buffer capacities.
                int maySaveCount = array.Length;
                int maySaveCount2 = array2.Length;
                int counter = 0;
                int counter2 = 0;
                bool isCircled = false;
                bool isCircled2 = false;
                IList<IMonitoringEvent> events = new List<IMonitoringEvent>();
                try
                {

                    foreach (var d in loader.FramesRequest(maySaveCount,events,sectionIndex))
                    {
                        array[counter] = d;
                        // The converter receives a ref to the element just stored, not the loop
                        // variable.
                        foreach (var n in converter.Convert(ref array[counter]))
                        {
                            // Every converted item advances counter2, so array2 can wrap several
                            // times while array wraps once, or not at all.
                            array2[counter2++] = n;
                            if (counter2 == maySaveCount2)
                            {
                                counter2 %= maySaveCount2;
                                isCircled2 = true;
                            }
                        }
                        counter++;
                        if (counter == maySaveCount)
                        {
                            counter %= maySaveCount;
                            isCircled = true;
                        }
                    }
                }
                finally
                {
                    ((StaticBuffer<A>)buffer).AdjustCount((isCircled ? maySaveCount : counter), counter);
                    ((StaticBuffer<B>)buffer2).AdjustCount((isCircled2?maySaveCount2:counter2), counter2);
                    info.SetEvents(events);
                }
            }
        }
        /// <summary>
        /// Writes only when ParseLogFile accepts the file name; the frames, Count and stored events
        /// go to the saver together.
        /// </summary>
        internal static void SaveLogFile<T>(IBuffer buffer,ISessionInfo info, T[] array, string fileName) where T : struct
        {
            torneTec.BusNavigator.MonitoringControl.Loader.LogFileSaver<T> saver = new torneTec.BusNavigator.MonitoringControl.Loader.LogFileSaver<T>();
            if (saver.ParseLogFile(fileName))
            {
                saver.WriteFramesRequest(FrameIterator(array, buffer.StartPosition), buffer.Count,info.Events);
            }
        }
        /// <summary>
        /// Yields array.Length items starting at startPosition and wrapping. With a length of 4 and
        /// a start of 2 it yields indices 2,3,0,1.
        /// </summary>
        static IEnumerable<T> FrameIterator<T>(T[] array, int startPosition)
        {
            for (int i = startPosition; i < startPosition + array.Length; ++i)
            {
                yield return array[i % array.Length];
            }
        }
    }
}
