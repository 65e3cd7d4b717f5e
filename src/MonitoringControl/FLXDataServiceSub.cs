/*
 * Supplies the nested rows shown under a buffered FLX datagram, choosing their shape from the
 * sub-view mode found through the service provider. Frame/PDU/signal mode builds its rows from the
 * PDU bridge and the PDU datagram decoder, and frame/signal mode needs only the bridge.
 */
namespace torneTec.BusNavigator.MonitoringControl
{
    using System;
    using torneTec.BusNavigator.Monitoring.DataService;
    using torneTec.BusNavigator.Monitoring.DataService.Common;
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using torneTec.BusNavigator.Monitoring.DataService.Generated;
    using torneTec.BusNavigator.Monitoring.DataService.Submarine;
    using torneTec.BusNavigator.Monitoring.DataService.Submarine.FramesOnlyView;
    using torneTec.BusNavigator.Monitoring.DataService.Submarine.PDUsAndFramesView;
    using torneTec.BusNavigator.MonitoringControl.Decoder;
    using torneTec.BusNavigator.MonitoringControl.SubSystem;

    public class FLXDataServiceSub : FLXDataService<FLXDatagramDecoder>
    {
        public FLXDataServiceSub(FLXDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool dynamic, FLXDatagramDecoder decoder, IServiceProvider serviceProvider)
            : base(rawBuffer, eventSupport, dynamic, decoder, serviceProvider)
        {
        }

        /// <summary>
        /// The mode is read on every call, so a changed mode applies to the next nested request.
        /// </summary>
        public override IValueSupport GetNestedValueSupport(int index)
        {
            var subView = this.ServiceProvider.GetService<ISubViewModeInfo>();

            if (subView.SubViewMode == KernelSubViewMode.FrameSubFramesSignals)
            {
                return new FramePDUsSignalsSupport(
                    ref this.rawBuffer[index],
                    this.ServiceProvider.GetService<IFLX_PDUBridge>(),
                    this.ServiceProvider.GetService<IFLX_PDUDatagramDecoder>());
            }

            if (subView.SubViewMode == KernelSubViewMode.FrameSignals)
            {
                return new FrameSignalsSupport(
                    ref this.rawBuffer[index],
                    this.ServiceProvider.GetService<IFLX_PDUBridge>());
            }

            // Any other sub-view mode throws ArgumentOutOfRangeException rather than returning an
            // empty support.
            throw new ArgumentOutOfRangeException("this subview mode is not supported!");
        }
    }
}
