/*
 * Extension methods turn one property value, read through an IHorizontalPropertyGetter, into
 * display text. Byte arrays become space-separated text per byte, null becomes empty, and other
 * values go through ToString, a format string or a supplied IPropertyFormatter.
 */
using System;
using System.Text;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.BusMonitoringControl.Data {
    public static class LineDataBuilder {
        public static String CreateString(this IHorizontalPropertyGetter g, Property p) {
            var o = g.GetValue(p);

            // Byte arrays are checked first, and each byte gets a trailing space, so {1, 255}
            // becomes "1 255 ".
            if (o is byte[]) {
                var sb = new StringBuilder(((byte[])o).Length);

                foreach (var b in (byte[])o) {
                    sb.Append(b + " ");
                }

                return sb.ToString();
            } else if (o == null) {
                return String.Empty;
            } else if (o is Enum) {
                return Helper.GetDisplayStringForEnum((Enum)o);
            } else {
                return o.ToString();
            }
        }

        public static String CreateString(this IHorizontalPropertyGetter g, Property p, String format) {
            var o = g.GetValue(p);

            if (o is byte[]) {
                var sb = new StringBuilder(((byte[])o).Length);

                foreach (var b in (byte[])o) {
                    // The format applies to each byte on its own, so "{0:X2}" turns {1, 255} into
                    // "01 FF ".
                    sb.Append(String.Format(format, b) + " ");
                }

                return sb.ToString();
            } else if (o == null) {
                return String.Empty;
            } else {
                // Unlike the two-argument overload, enums here are formatted directly instead of
                // through Helper.
                return String.Format(format, o);
            }
        }

        public static String CreateString(this IHorizontalPropertyGetter g, Property p, String format, IPropertyFormatter propertyFormatter) {
            var o = g.GetValue(p);

            // Because of this check, the formatter is never called with null.
            if (o == null)
                return String.Empty;

            return propertyFormatter.Format(format, o);
        }


    }


}
