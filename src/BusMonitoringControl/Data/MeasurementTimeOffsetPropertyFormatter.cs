/*
 * Formats a numeric property as its distance from the data processor's current measurement time
 * offset. While that offset is NaN, it shows a placeholder instead.
 */
using torneTec.BusNavigator.Monitoring.DataService.Common;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;

namespace torneTec.BusNavigator.BusMonitoringControl.Data
{
    public class MeasurementTimeOffsetPropertyFormatter : IPropertyFormatter
    {
        private readonly IDataProcessor processor;

        public MeasurementTimeOffsetPropertyFormatter(IDataProcessor processor)
        {
            this.processor = processor;
        }

        public string Format(string format, object o)
        {
            // The object must be a boxed double, or the unboxing cast throws. For example, value
            // 12.5 with offset 2.0 is passed to the caller's format string as 10.5.
            double value = (double)o;
            if (!double.IsNaN(processor.MeasurementTimeOffset))
            {
                return string.Format(format, value - processor.MeasurementTimeOffset);
            }
            else
            {
                // A NaN offset means no reference time is known, so there is nothing to subtract
                // from.
                return "---";
            }
        }
    }
}
