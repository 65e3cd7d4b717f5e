// Stands in for the host's IMonitoringEvent (torneTec.BusNavigator.Internal): one monitoring event with its times.
using System;

namespace torneTec.BusNavigator.Internal
{
    public interface IMonitoringEvent
    {
        MonitoringEventType EventType { get; }

        /// <summary>Seconds since the online start (the time base of the datagrams' onlineTimestamp).</summary>
        double OnlineTimestamp { get; }

        /// <summary>Wall-clock time of the event.</summary>
        DateTime OnlineDateTime { get; }
    }
}
