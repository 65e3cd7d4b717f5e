// Stands in for the host's SignalIconParams (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): what a signal icon depends on.
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    public struct SignalIconParams
    {
        public readonly BusType busType;
        public readonly MessageType messageType;
        public readonly Direction direction;
        public readonly SignalIconFlags flags;

        public SignalIconParams(BusType busType, MessageType messageType, Direction direction, SignalIconFlags flags)
        {
            this.busType = busType;
            this.messageType = messageType;
            this.direction = direction;
            this.flags = flags;
        }
    }
}
