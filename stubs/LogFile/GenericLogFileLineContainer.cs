// Stands in for the host's log file library (BusNavigatorCommonTypes.GenericLogFileLineContainer): wraps a datagram
// or a monitoring event as one log file line.
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    public class GenericLogFileLineContainer : IGenericLogFileLineContainer
    {
        private readonly object datagram;
        private readonly IMonitoringEvent monitoringEvent;
        private readonly double onlineTime;

        public GenericLogFileLineContainer(CANDatagram datagram)
        {
            this.datagram = datagram;
            onlineTime = datagram.onlineTimestamp;
            BusType = LogFileBusType.CAN;
        }

        public GenericLogFileLineContainer(LINDatagram datagram)
        {
            this.datagram = datagram;
            onlineTime = datagram.onlineTimestamp;
            BusType = LogFileBusType.LIN;
        }

        public GenericLogFileLineContainer(FLXDatagram datagram)
        {
            this.datagram = datagram;
            onlineTime = datagram.onlineTimestamp;
            BusType = LogFileBusType.FLX;
        }

        public GenericLogFileLineContainer(IMonitoringEvent monitoringEvent, LogFileBusType busType)
        {
            this.monitoringEvent = monitoringEvent;
            onlineTime = monitoringEvent.OnlineTimestamp;
            BusType = busType;
        }

        internal LogFileBusType BusType { get; private set; }

        public double OnlineTime { get { return onlineTime; } }
        public bool ContainsEventData { get { return monitoringEvent != null; } }
        public IMonitoringEvent EventContainer { get { return monitoringEvent; } }

        public object AsDatagram()
        {
            return datagram;
        }
    }
}
