// Stands in for the host's monitoring frame objects (Internal.ICanMonitoringFrame, ILinMonitoringFrame, IFlxMonitoringFrame): a datagram as it comes from the device.
using System;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Stubs.Device
{
    public class CanMonitoringFrame : ICanMonitoringFrame
    {
        private readonly CANDatagram datagram;

        public CanMonitoringFrame(CANDatagram datagram)
        {
            this.datagram = datagram;
        }

        public double ApplicationTimestamp
        {
            get { return datagram.applicationTimestamp; }
        }

        public CANDatagram AsDatagram
        {
            get { return datagram; }
        }

        object IMonitoringFrame.AsDatagram
        {
            get { return datagram; }
        }
    }

    public class LinMonitoringFrame : ILinMonitoringFrame
    {
        private readonly LINDatagram datagram;

        public LinMonitoringFrame(LINDatagram datagram)
        {
            this.datagram = datagram;
        }

        public double ApplicationTimestamp
        {
            get { return datagram.applicationTimestamp; }
        }

        public LINDatagram AsDatagram
        {
            get { return datagram; }
        }

        object IMonitoringFrame.AsDatagram
        {
            get { return datagram; }
        }
    }

    public class FlxMonitoringFrame : IFlxMonitoringFrame
    {
        private readonly FLXDatagram datagram;

        public FlxMonitoringFrame(FLXDatagram datagram)
        {
            this.datagram = datagram;
        }

        public double ApplicationTimestamp
        {
            get { return datagram.applicationTimestamp; }
        }

        public FLXDatagram AsDatagram
        {
            get { return datagram; }
        }

        object IMonitoringFrame.AsDatagram
        {
            get { return datagram; }
        }
    }
}
