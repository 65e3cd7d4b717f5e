/*
 * Gives the LIN kernel builder access to its decoder and a way to drop cached decoding. ClearCache
 * empties the decoder's caches and built LPDUs before clearing the service.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.BusNavigator.BusMonitoringControl;
using torneTec.BusNavigator.BusConfigurationDocument;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated;
using torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.MonitoringControl.Loader;

namespace torneTec.BusNavigator.MonitoringControl
{
    partial class LINKernelBuilder : IKernelBuilder
    {
        /// <summary>
        /// LINDatagramDecoder is a struct, so this returns a copy, but the copy shares the same
        /// cache maps.
        /// </summary>
        internal LINDatagramDecoder Decoder
        {
            get
            {
                return decoder;
            }
        }

        public void ClearCache()
        {
            decoder.Clear();
            service.Clear();
        }
    }
}
