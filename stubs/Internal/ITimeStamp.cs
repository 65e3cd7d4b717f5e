// Stands in for the host's ITimeStamp (torneTec.BusNavigator.Internal): one entry of a time-sorted batch.
namespace torneTec.BusNavigator.Internal
{
    public interface ITimeStamp
    {
        /// <summary>An IMonitoringFrame or an IMonitoringEvent.</summary>
        object Item { get; }
    }
}
