namespace torneTec.BusNavigator.BusMonitoringControl.DataProviders
{
    /// <summary>
    /// Contains all possible states for monitoring.
    /// </summary>
    public enum MonitorState
    {
        /// <summary>
        /// Monitoring is frozen
        /// </summary>
        Frozen,
        /// <summary>
        /// Monitoring is stopped
        /// </summary>
        Stopped,
        /// <summary>
        /// Monitoring is running
        /// </summary>
        Running
    }
}
