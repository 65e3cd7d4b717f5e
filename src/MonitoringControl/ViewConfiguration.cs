namespace torneTec.BusNavigator.MonitoringControl
{
    using torneTec.BusNavigator.BusMonitoringControl.Data;
    using torneTec.BusNavigator.Monitoring.DataService;

    /// <summary>
    /// Plain settings holder for a monitoring view. Nothing here checks BufferSize, UpdateRate or
    /// ParentNode, so zero, negative or null values reach whoever reads them. Any range rule has to
    /// be kept by that reader.
    /// </summary>
    public class ViewConfiguration
    {
        /// <summary>
        /// Gets or sets the type of the bus.
        /// </summary>
        /// <value>
        /// The type of the bus.
        /// </value>
        public BusType BusType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is cyclic.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cyclic; otherwise, <c>false</c>.
        /// </value>
        public bool IsCyclic { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [j1939 decoding].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [j1939 decoding]; otherwise, <c>false</c>.
        /// </value>
        public bool J1939Decoding { get; set; }

        /// <summary>
        /// Gets or sets the size of the buffer.
        /// </summary>
        /// <value>
        /// The size of the buffer.
        /// </value>
        public int BufferSize { get; set; }

        /// <summary>
        /// Gets or sets the parent node.
        /// </summary>
        /// <value>
        /// The parent node.
        /// </value>
        public object ParentNode { get; set; }

        /// <summary>
        /// Gets or sets the update rate.
        /// </summary>
        public int UpdateRate { get; set; }
    }
}
