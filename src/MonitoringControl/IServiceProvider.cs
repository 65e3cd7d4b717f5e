/*
 * Declares a generic service lookup keyed by type, separate from System.IServiceProvider.
 */
namespace torneTec.BusNavigator.MonitoringControl
{
    public interface IServiceProvider
    {
        T GetService<T>();
        void PutService<T>(T s);
    }
}
