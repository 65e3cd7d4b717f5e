// Stands in for the host's monitoring event class (torneTec.BusNavigator.Internal): a plain IMonitoringEvent.
using System;

namespace torneTec.BusNavigator.Internal
{
    public class MonitoringEvent : IMonitoringEvent
    {
        private readonly MonitoringEventType eventType;
        private readonly double onlineTimestamp;
        private readonly DateTime onlineDateTime;

        public MonitoringEvent(MonitoringEventType eventType, double onlineTimestamp, DateTime onlineDateTime)
        {
            this.eventType = eventType;
            this.onlineTimestamp = onlineTimestamp;
            this.onlineDateTime = onlineDateTime;
        }

        public MonitoringEventType EventType
        {
            get { return eventType; }
        }

        public double OnlineTimestamp
        {
            get { return onlineTimestamp; }
        }

        public DateTime OnlineDateTime
        {
            get { return onlineDateTime; }
        }
    }
}
