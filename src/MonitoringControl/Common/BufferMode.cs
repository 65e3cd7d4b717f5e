/*
 * Declares two buffer modes, Fix and Continuous, valued zero and one.
 */
namespace torneTec.BusNavigator.MonitoringControl.Common
{
    public enum BufferMode
    {
        Fix,
        Continuous
    }
}
