// Stands in for the host's FLXMessageIconFlags (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): markers on a FlexRay frame or PDU icon.
using System;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    /// <summary>
    /// The frame decoder uses the flx* names, the PDU decoder the short ones; both name the same bits.
    /// </summary>
    [Flags]
    public enum FLXMessageIconFlags
    {
        flxEventTriggered = 1,
        flxStartupFrame = 2,
        flxSyncFrame = 4,
        NM = 8,
        Monitored = flxEventTriggered,
        StartUp = flxStartupFrame,
        Sync = flxSyncFrame
    }
}
