/*
 * Maps a datagram type to its bus type by exact type comparison: CAN to CAN, LIN to D2XX, FLX to
 * FlexRay, FLX_PDU to Analyzer, and anything else to None.
 */
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.MonitoringControl.Loader
{
    static class BusTypeSelector
    {
        public static BusType SelectBusType<T> ()
        {
            return typeof (T).Equals (typeof (CANDatagram)) ? BusType.CAN
                : typeof (T).Equals (typeof (LINDatagram)) ? BusType.D2XX
                    : typeof (T).Equals (typeof (FLXDatagram)) ? BusType.FlexRay
                        : typeof (T).Equals (typeof (FLX_PDUDatagram)) ? BusType.Analyzer
                        : BusType.None;
        }
    }
}
