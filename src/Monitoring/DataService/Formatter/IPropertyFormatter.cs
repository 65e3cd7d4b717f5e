/*
 * Renders a value as text according to a format string.
 */
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Formatter
{
    public interface IPropertyFormatter
    {
        string Format(string format, object o);
    }
}
