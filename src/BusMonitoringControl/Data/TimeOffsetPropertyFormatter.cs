using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using System;

namespace torneTec.BusNavigator.BusMonitoringControl.Data {
    /**
     * Formats the time property with the given format string.
     */
    public class TimeOffsetPropertyFormatter : IPropertyFormatter {

        private readonly Func<double> getter;

        public TimeOffsetPropertyFormatter(Func<double>  getter) {
            this.getter = getter;
        }

        public string Format(string format, object o) {
            // The value must be a boxed double; any other boxed type makes the unboxing throw
            // InvalidCastException.
            var time = (double) o;

            // NaN means no reference time is set; the getter may change between calls, so it is
            // read once.
            var offset = getter();
            if (!Double.IsNaN(offset))
                return String.Format(format, time - offset);

            return "---";
        }
    }
}
