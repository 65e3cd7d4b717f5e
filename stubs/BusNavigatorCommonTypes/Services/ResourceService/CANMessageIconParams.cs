// Stands in for the host's CANMessageIconParams (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): what a CAN message icon depends on.
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    public struct CANMessageIconParams
    {
        public readonly MessageType messageType;
        public readonly Direction direction;
        public readonly CANFrameType frameType;

        public CANMessageIconParams(MessageType messageType, Direction direction, CANFrameType frameType)
        {
            this.messageType = messageType;
            this.direction = direction;
            this.frameType = frameType;
        }
    }
}
