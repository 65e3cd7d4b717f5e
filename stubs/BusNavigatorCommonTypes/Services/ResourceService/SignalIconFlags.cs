// Stands in for the host's SignalIconFlags (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): markers on a signal icon.
using System;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    [Flags]
    public enum SignalIconFlags
    {
        None = 0,
        Stimulation = 1,
        StartupFrame = 2,
        SyncFrame = 4,
        DynamicSignal = 8,
        Multiplexor = 16,
        ModeDependent = 32
    }
}
