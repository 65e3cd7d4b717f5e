// Stands in for the host's bus interface device: replays datagrams of one bus to monitoring clients as live traffic.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Stubs.Device
{
    /// <summary>
    /// While started, hands the frames (CANDatagram, LINDatagram or FLXDatagram) to the clients in
    /// time-sorted batches, every period, as their time comes: the frames keep their spacing and get
    /// timestamps of the present session (seconds since this device went online). After the last
    /// frame it starts over with the first, one period later, until stopped.
    /// The first batch after Start carries the ServerOnlineStart, ServerMonitoringStart and
    /// ServerDaqStart events (the device measures from monitoring start),
    /// the batch sent by Stop the MonitorStopped event.
    /// </summary>
    public class BusInterfaceDevice<T> : IDisposable where T : struct
    {
        private readonly T[] frames;
        private readonly double[] times;
        private readonly IBnMonitoringClient[] clients;
        private readonly int periodMilliseconds;
        private readonly ManualResetEvent stopRequest = new ManualResetEvent(false);
        private readonly object sync = new object();

        private Thread thread;
        private DateTime onlineStart;
        private Stopwatch onlineClock;
        private long monitoringStart;
        private long monitoringStop = -1;
        private readonly List<IMonitoringEvent> events = new List<IMonitoringEvent>();
        private readonly List<IMonitoringEvent> pendingEvents = new List<IMonitoringEvent>();

        /// <param name="frames">The datagrams to replay; they are replayed in the order of their onlineTimestamp.</param>
        /// <param name="periodMilliseconds">Time between two batches.</param>
        /// <param name="clients">The receivers of every batch.</param>
        public BusInterfaceDevice(IEnumerable<T> frames, int periodMilliseconds, params IBnMonitoringClient[] clients)
        {
            if (typeof(T) != typeof(CANDatagram) && typeof(T) != typeof(LINDatagram) && typeof(T) != typeof(FLXDatagram))
                throw new NotSupportedException("No bus carries " + typeof(T).Name);
            this.frames = frames.OrderBy(OnlineTimestampOf).ToArray();
            this.times = this.frames.Select(OnlineTimestampOf).ToArray();
            // Frames without a time (NaN sorts first) go out with the first timed frame and keep NaN.
            double first = times.Where(t => !double.IsNaN(t)).DefaultIfEmpty(0.0).First();
            for (int i = 0; i < times.Length && double.IsNaN(times[i]); i++)
                times[i] = first;
            this.periodMilliseconds = periodMilliseconds;
            this.clients = clients;
        }

        public bool IsRunning
        {
            get { return thread != null; }
        }

        /// <summary>
        /// Goes online on the first call (online start), then starts monitoring (monitoring start).
        /// </summary>
        public void Start()
        {
            lock (sync)
            {
                if (thread != null)
                    return;
                if (onlineClock == null)
                {
                    onlineStart = DateTime.Now;
                    onlineClock = Stopwatch.StartNew();
                }
                double now = onlineClock.Elapsed.TotalSeconds;
                monitoringStart = onlineStart.AddSeconds(now).Ticks;
                monitoringStop = -1;
                events.Clear();
                events.Add(new MonitoringEvent(MonitoringEventType.ServerOnlineStart, 0.0, onlineStart));
                events.Add(new MonitoringEvent(MonitoringEventType.ServerMonitoringStart, now, new DateTime(monitoringStart)));
                events.Add(new MonitoringEvent(MonitoringEventType.ServerDaqStart, now, new DateTime(monitoringStart)));
                pendingEvents.Clear();
                pendingEvents.AddRange(events);

                stopRequest.Reset();
                thread = new Thread(() => Run(now));
                thread.IsBackground = true;
                thread.Name = "BusInterfaceDevice<" + typeof(T).Name + ">";
                thread.Start();
            }
        }

        /// <summary>
        /// Ends the replay, waits for the device thread and sends the MonitorStopped event.
        /// </summary>
        public void Stop()
        {
            Thread running;
            lock (sync)
            {
                running = thread;
                if (running == null)
                    return;
                stopRequest.Set();
            }
            running.Join();
            double now = onlineClock.Elapsed.TotalSeconds;
            var stopTime = onlineStart.AddSeconds(now);
            monitoringStop = stopTime.Ticks;
            var stopped = new MonitoringEvent(MonitoringEventType.MonitorStopped, now, stopTime);
            events.Add(stopped);
            var batch = TakePendingEvents();
            batch.Add(new TimeStampEntry(now, stopped));
            Send(batch);
            lock (sync)
            {
                thread = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run(double firstDue)
        {
            int next = 0;
            // Online time at which frames[0] of the current pass is due.
            double passStart = firstDue;
            do
            {
                double now = onlineClock.Elapsed.TotalSeconds;
                TimeSortedList batch = TakePendingEvents();
                while (frames.Length > 0)
                {
                    double due = passStart + (times[next] - times[0]);
                    if (due > now)
                        break;
                    batch.Add(new TimeStampEntry(due, CreateFrame(frames[next], due - times[next])));
                    if (++next == frames.Length)
                    {
                        next = 0;
                        passStart = due + periodMilliseconds / 1000.0;
                    }
                }
                if (batch.Count > 0)
                    Send(batch);
            }
            while (!stopRequest.WaitOne(periodMilliseconds));
        }

        private TimeSortedList TakePendingEvents()
        {
            var batch = new TimeSortedList();
            foreach (var monitoringEvent in pendingEvents)
                batch.Add(new TimeStampEntry(monitoringEvent.OnlineTimestamp, monitoringEvent));
            pendingEvents.Clear();
            return batch;
        }

        private void Send(TimeSortedList batch)
        {
            var conversions = new MonitoringTimestampConversions(onlineStart.Ticks, monitoringStart, monitoringStop,
                new List<long> { monitoringStart }, events.ToList());
            foreach (var client in clients)
                client.OnNewMessages(batch, conversions);
        }

        private static double OnlineTimestampOf(T datagram)
        {
            object boxed = datagram;
            if (boxed is CANDatagram)
                return ((CANDatagram)boxed).onlineTimestamp;
            if (boxed is LINDatagram)
                return ((LINDatagram)boxed).onlineTimestamp;
            return ((FLXDatagram)boxed).onlineTimestamp;
        }

        /// <summary>
        /// The frame for a copy of the datagram with both timestamps moved by shift seconds.
        /// </summary>
        private static IMonitoringFrame CreateFrame(T datagram, double shift)
        {
            object boxed = datagram;
            if (boxed is CANDatagram)
            {
                var can = (CANDatagram)boxed;
                can.onlineTimestamp += shift;
                can.applicationTimestamp += shift;
                return new CanMonitoringFrame(can);
            }
            if (boxed is LINDatagram)
            {
                var lin = (LINDatagram)boxed;
                lin.onlineTimestamp += shift;
                lin.applicationTimestamp += shift;
                return new LinMonitoringFrame(lin);
            }
            var flx = (FLXDatagram)boxed;
            flx.onlineTimestamp += shift;
            flx.applicationTimestamp += shift;
            return new FlxMonitoringFrame(flx);
        }
    }
}
