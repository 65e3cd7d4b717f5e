/*
 * Picks the subsystem builder for a bus type: CAN, FlexRay and D2XX each get their own builder,
 * and any other type yields null.
 */
namespace torneTec.BusNavigator.MonitoringControl
{
	using torneTec.BusNavigator.BusMonitoringControl.Kernels;
	using torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated;
	using torneTec.BusNavigator.Monitoring.DataService;
	using torneTec.BusNavigator.MonitoringControl.SubSystem;
	using System;
	using System.Security.Permissions;
	
	internal static class SubSystemBuilderFactoryMethod
	{
		public static ISubSystemBuilder CreateSubSystemBuilder(BusType bt, int size, IServiceProvider serviceProvider, object parentNode, bool j1939Decoding)
		{
			if (bt == BusType.CAN)
			{
				// Only the CAN builder takes the J1939 decoding flag.
				return new CANSubSystemBuilder(size, serviceProvider, parentNode, j1939Decoding);
			}
			if (bt == BusType.FlexRay)
			{
				return new FLXSubSystemBuilder(size, serviceProvider, parentNode);
			}
			if (bt == BusType.D2XX)
			{
				// D2XX buses are served by the LIN builder.
				return new LINSubSystemBuilder(size, serviceProvider, parentNode);
			}
			return null;
		}
	}
}
