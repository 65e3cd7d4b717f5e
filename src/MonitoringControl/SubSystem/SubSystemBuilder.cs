using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.MonitoringControl.Decoder;

namespace torneTec.BusNavigator.MonitoringControl.SubSystem
{
    internal interface ISubViewModeInfo
    {
        KernelSubViewMode SubViewMode { get; }
    }
    internal interface ISubSystemBuilder : ISubViewModeInfo
    {
        IDataProcessor DataProcessor { get;}

        BusType BusType { get; }

        ISessionInfo SessionInfo { get;}

        IKernelBuilder CurrentKernelBuilder { get; }

        IBuffer CurrentLiveBuffer { get;  }

        /// <summary>
        /// Freezes the current data into a snapshot buffer and makes it the active one;
        /// SwitchToLiveBuffers returns to live data.
        /// </summary>
        void CreateSnapshotAndSwapTo();
        void SwitchToLiveBuffers();
        void SwitchSubViewMode(KernelSubViewMode mode);
        void Clear();

        /// <summary>
        /// Both file operations return an int result from the builder rather than throwing through
        /// this contract.
        /// </summary>
        int LoadBuffer(string fileName, int sectionIndex);
        int SaveBuffer(string fileName);
    }
}
