using System;
using torneTec.BusNavigator.Internal;
using torneTec.BusNavigator.Monitoring.DataService;

namespace torneTec.BusNavigator.Logger
{
    /// <summary>
    /// Logger that records one bus type's traffic to a file between Start and Stop; Configure must
    /// run before Start.
    /// </summary>
    public interface INewLogger 
        : IDisposable
    {
        void Start();
        void Stop();

        /// <summary>
        /// This event is independent of the monitoring end. It happens as soon,
        /// as the file is written. This also happens if the logger is configured
        /// for endless logging and a stop is performed.
        /// </summary>
        event EventHandler Finished;

        /// <summary>
        /// Configure a fixed logging duration
        /// </summary>
        /// <param name="duration">Duration of the recording in seconds</param>
        void Configure(BusType bt, double duration, bool append, string logFilePath);

        /// <summary>
        /// Configure for endless logging
        /// </summary>
        void Configure(BusType bt, bool append, string logFilePath);
        /// <summary>
        /// Client the logger receives monitoring data through.
        /// </summary>
        IBnMonitoringClient MonitoringClient { get; }
    }
}
