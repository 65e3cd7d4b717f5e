// Stands in for the host's IBnMonitoringClient (torneTec.BusNavigator.Internal): the receiver of live monitoring traffic.
namespace torneTec.BusNavigator.Internal
{
    public interface IBnMonitoringClient
    {
        /// <summary>
        /// Called from the device's thread with the next time-sorted batch; timestampInfos holds the
        /// session's start times and events.
        /// </summary>
        void OnNewMessages(ITimeSortedLinkedList Messages, IMonitoringTimestampConversions timestampInfos);
    }
}
