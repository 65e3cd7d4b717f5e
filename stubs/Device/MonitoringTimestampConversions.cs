// Stands in for the host's session timing (Internal.IMonitoringTimestampConversions): start/stop counters and the session's events.
using System;
using System.Collections.Generic;
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.Stubs.Device
{
    /// <summary>
    /// The counters (*_PerfT) are DateTime ticks (100 ns), so TSecFromI64 divides by ten million.
    /// </summary>
    public class MonitoringTimestampConversions : IMonitoringTimestampConversions, IMonitoringEvents
    {
        private readonly long onlineStart;
        private readonly long monitoringStart;
        private readonly long monitoringStop;
        private readonly IList<long> daqStarts;
        private readonly IList<IMonitoringEvent> events;

        public MonitoringTimestampConversions(long onlineStart, long monitoringStart, long monitoringStop,
            IList<long> daqStarts, IList<IMonitoringEvent> events)
        {
            this.onlineStart = onlineStart;
            this.monitoringStart = monitoringStart;
            this.monitoringStop = monitoringStop;
            this.daqStarts = daqStarts;
            this.events = events;
        }

        public long OnlineStart_PerfT
        {
            get { return onlineStart; }
        }

        public long MonitoringStart_PerfT
        {
            get { return monitoringStart; }
        }

        public long MonitoringStop_PerfT
        {
            get { return monitoringStop; }
        }

        public IList<long> DaqStart_PerfT
        {
            get { return daqStarts; }
        }

        public double TSecFromI64(long perfT)
        {
            return (double)perfT / TimeSpan.TicksPerSecond;
        }

        public IMonitoringEvents MonitoringEvents
        {
            get { return this; }
        }

        int IMonitoringEvents.Count
        {
            get { return events.Count; }
        }

        IMonitoringEvent IMonitoringEvents.Item(int index)
        {
            return events[index];
        }
    }
}
