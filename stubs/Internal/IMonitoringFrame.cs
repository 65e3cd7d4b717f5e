// Stands in for the host's monitoring frames (torneTec.BusNavigator.Internal): IMonitoringFrame and its CAN, LIN and FlexRay forms.
using System;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Internal
{
    public interface IMonitoringFrame
    {
        double ApplicationTimestamp { get; }

        /// <summary>The datagram, boxed.</summary>
        [Obsolete]
        object AsDatagram { get; }
    }

    public interface ICanMonitoringFrame : IMonitoringFrame
    {
        new CANDatagram AsDatagram { get; }
    }

    public interface ILinMonitoringFrame : IMonitoringFrame
    {
        new LINDatagram AsDatagram { get; }
    }

    public interface IFlxMonitoringFrame : IMonitoringFrame
    {
        new FLXDatagram AsDatagram { get; }
    }
}
