using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.MonitoringControl;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    /// <summary>
    /// Unified access to the different datagram buffers
    /// </summary>
    public interface IDataService<DatagramType, out DecoderType>
        : IValueSupport
    {
        Object SyncRoot { get; }
        DecoderType Decoder { get; }
        /// <summary>
        /// direct data access
        /// </summary>
        DatagramType[] DirectAccess { get; set; }
        /// <summary>
        /// most kernels need some other services
        /// </summary>
        torneTec.BusNavigator.MonitoringControl.IServiceProvider ServiceProvider { get; }
        /// <summary>
        /// this is accepted to be a constant set
        /// </summary>
        IEnumerable<Property> Properties { get; }
        /// <summary>
        /// Comparer for the property currently set in Indexee; inverse selects descending order.
        /// </summary>
        IComparer<int> GetCurrentComparer(bool inverse);
        /// <summary>
        /// Null means no property index is active.
        /// </summary>
        Property? Indexee { get; set; }
        IBufferIndexedValueEventSupport BufferIndexedValueEventSupport { get; }
        bool IsDynamic { get; }
    }
}
