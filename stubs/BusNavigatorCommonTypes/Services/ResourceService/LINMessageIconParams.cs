// Stands in for the host's LINMessageIconParams (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): what a LIN message icon depends on.
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    public struct LINMessageIconParams
    {
        public readonly LINFrameType frameType;
        public readonly MessageType messageType;
        public readonly LINType linType;
        public readonly FrameStatus frameStatus;
        public readonly EventID eventID;
        public readonly EventIDDetail eventSubID;
        public readonly Direction direction;

        public LINMessageIconParams(LINFrameType frameType, MessageType messageType, LINType linType,
            FrameStatus frameStatus, EventID eventID, EventIDDetail eventSubID, Direction direction)
        {
            this.frameType = frameType;
            this.messageType = messageType;
            this.linType = linType;
            this.frameStatus = frameStatus;
            this.eventID = eventID;
            this.eventSubID = eventSubID;
            this.direction = direction;
        }
    }
}
