using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp
{
    /// <summary>
    /// A struct, so copies share the same GraphicsWrapper reference.
    /// </summary>
    public struct ClientPaintEventArgs
    {
        public GraphicsWrapper Graphics;
        
        /// <summary>
        /// Initialized the struct with the specified GraphicsWrapper.
        /// </summary>
        /// <param name="wrapper">The GraphicsWrapper to initialize the struct with.</param>
        public ClientPaintEventArgs(GraphicsWrapper wrapper) { Graphics = wrapper; }

    }
}
