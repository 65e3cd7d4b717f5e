using torneTec.BusNavigator.BusNavigatorCommonTypes.Data;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;

namespace torneTec.BusNavigator.Monitoring.DataService.Data
{
    /// <summary>
    /// One decoded signal as shown in a signal row: name, value text with unit, data type text,
    /// bit length, direction, icon parameters and colour.
    /// </summary>
    /// <remarks>
    /// Compiled into the main library, not into the data model assembly: it holds the host's
    /// icon parameters and colour, whose replacements in stubs/ build on the data model.
    /// </remarks>
    public struct Signal
    {
        public string shortName;
        public string value;
        public string unit;
        public string datatype;
        public bool updateBit;
        public byte? bitLength;
        public string description;
        public Direction direction;
        public SignalIconParams? iconParams;
        public DisplayColor color;

        public Signal(string shortName, string value, string unit, string datatype, bool updateBit, byte? bitLength,
            string description, Direction direction, SignalIconParams? iconParams, DisplayColor color)
        {
            this.shortName = shortName;
            this.value = value;
            this.unit = unit;
            this.datatype = datatype;
            this.updateBit = updateBit;
            this.bitLength = bitLength;
            this.description = description;
            this.direction = direction;
            this.iconParams = iconParams;
            this.color = color;
        }
    }
}
