// Stands in for the host's FLXMessageIconParams (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): what a FlexRay frame or PDU icon depends on.
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    public struct FLXMessageIconParams
    {
        public readonly MessageType messageType;
        public readonly Direction direction;
        public readonly FLXMessageIconFlags flags;

        public FLXMessageIconParams(MessageType messageType, Direction direction, FLXMessageIconFlags flags)
        {
            this.messageType = messageType;
            this.direction = direction;
            this.flags = flags;
        }
    }
}
