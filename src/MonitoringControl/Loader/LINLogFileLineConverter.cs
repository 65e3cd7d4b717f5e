using System;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.BusNavigatorCommonTypes;

namespace torneTec.BusNavigator.MonitoringControl.Loader
{
    /// <summary>
    /// Convert class for LIN.
    /// </summary>
    public class LINLogFileLineConverter : IConverter<LINDatagram, IGenericLogFileLineContainer>
    {
        #region IConverter<LINDatagram,IGenericLogFileLineContainer> Members

        /// <summary>
        /// Converts a given LIN Datagram to a rawLine container.
        /// Method is used for parser.
        /// </summary>
        /// <param name="a">LIN datagram to convert</param>
        /// <returns> Container of rawLine, with datetime and index of parsed values. </returns>
        public IGenericLogFileLineContainer Convert(LINDatagram a)
        {
            // One container per datagram; no line text is built or validated here.
            return new GenericLogFileLineContainer(a);
        }

        #endregion
    }
}
