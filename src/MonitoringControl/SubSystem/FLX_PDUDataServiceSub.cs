/*
 * Serves FlexRay PDU datagrams and supplies their signals as nested values. The nested view
 * depends on the sub-view mode read from the shared service provider at call time. Only
 * SubFramesSignals is handled: it builds a PDUSignalsSupport from the PDU at the given index and
 * from the PDU bridge registered with the same provider.
 */
using System;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.MonitoringControl.SubSystem;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem
{
    public class FLX_PDUDataServiceSub : FLX_PDUDataService<FLX_PDUDatagramDecoder<FLXDatagramDecoder>>
    {
        /// <summary>
        /// Creates a new FlexRay PDU data service.
        /// </summary>
        /// <param name="rawBuffer"></param>
        /// <param name="eventSupport"></param>
        /// <param name="p"></param>
        public FLX_PDUDataServiceSub(FLX_PDUDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool @dynamic, FLX_PDUDatagramDecoder<FLXDatagramDecoder> decoder, IServiceProvider p)
            : base(rawBuffer, eventSupport, @dynamic, decoder, p)
        {
        }

        public override IValueSupport GetNestedValueSupport(int index)
        {
            ISubViewModeInfo info = this.ServiceProvider.GetService<ISubViewModeInfo>();
            // GetService returns null when no ISubViewModeInfo has been put into the provider. One
            // must be registered before nested values are requested, or this line throws
            // NullReferenceException.
            if (info.SubViewMode == KernelSubViewMode.SubFramesSignals)
            {
                return new torneTec.BusNavigator.Monitoring.DataService.Submarine.Flexray.PDUSignalsSupport(rawBuffer[index], ServiceProvider.GetService<torneTec.BusNavigator.Monitoring.DataService.Submarine.IFLX_PDUBridge>());
            }
            else
            {
                throw new ArgumentOutOfRangeException("this subview mode is not supported!");
            }
        }
    }
}
