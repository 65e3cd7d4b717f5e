// Stands in for the host's DisplayColor (torneTec.BusNavigator.BusNavigatorCommonTypes.Data): the colour a row is drawn in.
namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Data
{
    /// <summary>
    /// None, Normal and Default all mean "no colour"; Error is drawn red.
    /// </summary>
    public enum DisplayColor
    {
        None = 0,
        Normal = None,
        Default = None,
        Red = 1,
        Error = Red,
        Green = 2,
        Blue = 3
    }
}
