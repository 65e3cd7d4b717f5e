using System;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    /// <summary>
    /// Display text of an enum member, shown instead of the member name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayStringAttribute : Attribute
    {
        public DisplayStringAttribute(string displayString)
        {
            DisplayString = displayString;
        }

        public string DisplayString { get; private set; }
    }
}
