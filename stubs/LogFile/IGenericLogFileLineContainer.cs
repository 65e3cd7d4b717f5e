// Stands in for the host's log file library (BusNavigatorCommonTypes.IGenericLogFileLineContainer): one line of a log
// file, either a frame of the file's bus or a monitoring event.
using torneTec.BusNavigator.Internal;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    public interface IGenericLogFileLineContainer
    {
        double OnlineTime { get; }
        bool ContainsEventData { get; }
        IMonitoringEvent EventContainer { get; }

        /// <summary>The boxed datagram (CANDatagram, LINDatagram or FLXDatagram); null for an event line.</summary>
        object AsDatagram();
    }
}
