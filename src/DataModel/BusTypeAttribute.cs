using System;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    /// <summary>
    /// Tags an enum member (a column) with the bus kind it belongs to and the header text shown
    /// for that bus kind; a null text keeps the column out of the offered columns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class BusTypeAttribute : Attribute
    {
        public BusTypeAttribute(BusType busType, string displayString)
        {
            BusType = busType;
            DisplayString = displayString;
        }

        public BusType BusType { get; private set; }

        public string DisplayString { get; private set; }
    }
}
