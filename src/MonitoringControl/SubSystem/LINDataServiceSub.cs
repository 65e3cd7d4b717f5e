/*
 * A LIN data service whose nested signal rows and per-row property getters come from the decoder
 * and a LIN event-frame filter.
 */
using torneTec.BusNavigator.MonitoringControl;
using torneTec.BusNavigator.MonitoringControl.Decoder;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl.Properties;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem
{
  /// <summary>
  /// A specialized LINDataService which is aware of LIN event frames.
  /// </summary>
	public class LINDataServiceSub : LINDataService<LINDatagramDecoder>
	{
    public LINDataServiceSub(LINDatagram[] rawBuffer, IBufferIndexedValueEventSupport eventSupport, bool dynamic, LINDatagramDecoder decoder, IServiceProvider serviceProvider)
      :base(rawBuffer, eventSupport, dynamic, decoder, serviceProvider)
    {      
    }

    #region IValueSupport Members

    public override IValueSupport GetNestedValueSupport(int index)
    {
      LINDatagramDecoder decoder = this.Decoder;
      // Both lambdas read rawBuffer[index] by reference only when invoked, so the signals and
      // count come from that slot's contents at call time.
      return new SignalsValueSupport(() => { return decoder.GetSignals(ref rawBuffer[index]); },
        () => { return decoder.GetSignalCount(ref rawBuffer[index]); });
    }
    #endregion

    #region IValueInformationSupport Members

    public override IHorizontalPropertyGetter GetValueInformation(int index)
    {
      var info = base.GetValueInformation(index);
      // The base getter is wrapped in a filter built from the same datagram and
      // FilterHelper.LINEventFrameRule.
      return FilterHelper.CreatePropertyFilter(info, ref rawBuffer[index], FilterHelper.LINEventFrameRule);
    }

    #endregion
  }
}
