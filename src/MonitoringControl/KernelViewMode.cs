namespace torneTec.BusNavigator.MonitoringControl
{
    // Identifier of plugin monitor kernels
    public enum KernelViewMode
    {
        StaticView = 0,
        FreeView = 1,
        /// <summary>
        /// The explicit values fix the identifiers, so stored or compared numbers stay stable if
        /// members are reordered.
        /// </summary>
        HierarchicalByIdView = 2,
        NoView = 3
    }
}
