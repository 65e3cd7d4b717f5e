using System;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.MonitoringControl.SubSystem;
using torneTec.BusNavigator.BusMonitoringControl.Data;


namespace torneTec.BusNavigator.MonitoringControl
{
    /// <summary>
    /// CAN data service providing the signals of a frame as nested values.
    /// </summary>
    public class CANDataServiceSub : CANDataService<CANDatagramDecoder>
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="rawBuffer">Reference on the raw datagram buffer.</param>
        /// <param name="indexedValueEventSupport">Indexed value event support.</param>
        /// <param name="dynamic">Determining whether dynamic events are supported.</param>
        public CANDataServiceSub(CANDatagram[] rawBuffer, IBufferIndexedValueEventSupport indexedValueEventSupport, bool @dynamic, CANDatagramDecoder decoder, IServiceProvider p)
            : base(rawBuffer, indexedValueEventSupport, @dynamic, decoder, p)
        {
        }
        /// <summary>
        /// A new signal support is built on every call; the lambdas read rawBuffer[index] at
        /// evaluation time, so a replaced slot yields the new frame's signals.
        /// </summary>
        public override IValueSupport GetNestedValueSupport(int index)
        {
            CANDatagramDecoder d = this.Decoder;
            // The decoder is copied to a local so the lambdas keep the decoder current at this
            // call.
            return new SignalsValueSupport(() => d.GetSignals(ref rawBuffer[index]), () => d.GetSignalCount(ref rawBuffer[index]));
        }

        public override IHorizontalPropertyGetter GetValueInformation(int index)
        {
            IHorizontalPropertyGetter c = base.GetValueInformation(index);

            // Wraps the base getter with the CAN error-frame and status-frame rules, so those
            // frames show filtered properties.
            return FilterHelper.CreatePropertyFilter<CANDatagram>(c, ref rawBuffer[index], FilterHelper.CANErrorFrameRule, FilterHelper.CANStatusFrameRule);
        }

    }
}
