// Stands in for the host's IMonitoringTimestampConversions (torneTec.BusNavigator.Internal): the session's start/stop counters and events.
using System.Collections.Generic;

namespace torneTec.BusNavigator.Internal
{
    public interface IMonitoringTimestampConversions
    {
        long OnlineStart_PerfT { get; }

        long MonitoringStart_PerfT { get; }

        /// <summary>Negative while monitoring has not stopped.</summary>
        long MonitoringStop_PerfT { get; }

        /// <summary>Counter values of the DAQ starts, oldest first.</summary>
        IList<long> DaqStart_PerfT { get; }

        /// <summary>Seconds for a counter difference.</summary>
        double TSecFromI64(long perfT);

        IMonitoringEvents MonitoringEvents { get; }
    }

    public interface IMonitoringEvents
    {
        int Count { get; }

        IMonitoringEvent Item(int index);
    }
}
