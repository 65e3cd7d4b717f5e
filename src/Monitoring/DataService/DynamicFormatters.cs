/*
 * Keeps one IPropertyFormatter per Property in a dictionary that starts empty. Formatters hands
 * out that same dictionary, so callers add, replace or remove entries on it directly.
 */
using System.Collections.Generic;

using torneTec.BusNavigator.Monitoring.DataService.Formatter;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    public class DynamicFormatters
    {
        public IDictionary<Property, IPropertyFormatter> Formatters  { get { return formatters; } }
        
        private IDictionary<Property, IPropertyFormatter> formatters = new Dictionary<Property, IPropertyFormatter>();
    }
}
