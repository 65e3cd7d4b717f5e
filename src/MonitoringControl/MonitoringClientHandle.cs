/*
 * Forwards each batch of new messages to whatever client DelegateClient holds at the moment of the
 * call.
 */
namespace torneTec.BusNavigator.MonitoringControl
{
    using Internal;

    public class MonitoringClientHandle : IBnMonitoringClient
    {
        private IBnMonitoringClient delegateClient;

        public IBnMonitoringClient DelegateClient
        {
            get
            {
                return this.delegateClient;
            }

            set
            {
                this.delegateClient = value;
            }
        }

        public void OnNewMessages(ITimeSortedLinkedList Messages, IMonitoringTimestampConversions timestampInfos)
        {
            // With no delegate set this throws NullReferenceException, so DelegateClient must be
            // assigned before messages arrive.
            this.delegateClient.OnNewMessages(Messages, timestampInfos);
        }
    }
}
