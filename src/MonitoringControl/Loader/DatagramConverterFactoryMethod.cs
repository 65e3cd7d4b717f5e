/*
 * Picks the log-file line converter for a datagram type by comparing the generic argument against
 * the CAN, LIN and FlexRay datagram types in turn, so callers get a type-specific converter
 * without knowing its concrete class.
 */
namespace torneTec.BusNavigator.MonitoringControl.Loader
{
    using torneTec.BusNavigator.BusNavigatorCommonTypes;
    using torneTec.BusNavigator.Monitoring.DataService;
    using torneTec.BusNavigator.Monitoring.DataService.Common;
    using torneTec.BusNavigator.Monitoring.DataService.Data;
    using torneTec.BusNavigator.MonitoringControl.Loader;

    internal static class DatagramConverterFactoryMethod
    {
        /// <summary>
        /// Creates the converter.
        /// </summary>
        /// <typeparam name="T">type of required converter</typeparam>
        /// <returns>type specific converter</returns>
        /// <exception cref="System.ArgumentException">unhandled type was passed: + typeof(T)</exception>
        public static IConverter<T, IGenericLogFileLineContainer> CreateConverter<T>()
         {
             // Type.Equals matches the exact type only, so a type derived from one of these
             // datagrams is not matched here.
             if (typeof(T).Equals(typeof(CANDatagram)))
             {
                 // The cast to the generic interface is checked only at run time, because the
                 // compiler cannot relate T to the concrete converter.
                 return (IConverter<T, IGenericLogFileLineContainer>)new CANLogFileLineConverter();
             }
             else if (typeof(T).Equals(typeof(LINDatagram)))
             {
                 return (IConverter<T, IGenericLogFileLineContainer>)new LINLogFileLineConverter();
             }
             else if (typeof(T).Equals(typeof(FLXDatagram)))
             {
                return (IConverter<T, IGenericLogFileLineContainer>)new FLXLogFileLineConverter();
             }

             // Any unmatched type throws rather than returning null.
             throw new System.ArgumentException("unhandled type was passed: " + typeof(T));
         }
    }
}
