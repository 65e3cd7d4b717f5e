// Stands in for the host's MonitoringEventType (torneTec.BusNavigator.Internal): the kinds of monitoring events.
namespace torneTec.BusNavigator.Internal
{
    public enum MonitoringEventType
    {
        ServerOnlineStart,
        ServerMonitoringStart,
        ServerDaqStart,
        MonitorStopped
    }
}
