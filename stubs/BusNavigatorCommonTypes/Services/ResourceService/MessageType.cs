// Stands in for the host's icon MessageType (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): the message kind an icon shows.
namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    /// <summary>
    /// Names shared with torneTec.BusNavigator.Automation.MessageType map to each other by name
    /// (AlienHelper.Convert); a name missing here converts to NONE.
    /// </summary>
    public enum MessageType
    {
        NONE = 0,
        Default,
        Unkown,
        Static,
        Dynamic,
        StaticFlexRay,
        DynamicFlexRay,
        flxmtStatic,
        flxmtDynamic
    }
}
