/*
 * Wraps each CAN datagram unchanged in a GenericLogFileLineContainer, so CAN log lines can be
 * handled through the generic log-file container interface.
 */
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;


namespace torneTec.BusNavigator.MonitoringControl.Loader
{
    public class CANLogFileLineConverter : IConverter<CANDatagram, IGenericLogFileLineContainer>
    {
        public IGenericLogFileLineContainer Convert(CANDatagram input)
        {
            return new GenericLogFileLineContainer(input);
        }
    }
}
