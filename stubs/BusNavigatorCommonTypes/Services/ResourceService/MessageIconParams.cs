// Stands in for the host's MessageIconParams (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): the icon parameters of a message of one bus.
namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    /// <summary>
    /// Exactly one of can, lin and flx has a value: the one it was built from.
    /// </summary>
    public struct MessageIconParams
    {
        public readonly CANMessageIconParams? can;
        public readonly LINMessageIconParams? lin;
        public readonly FLXMessageIconParams? flx;

        public MessageIconParams(CANMessageIconParams can)
            : this()
        {
            this.can = can;
        }

        public MessageIconParams(LINMessageIconParams lin)
            : this()
        {
            this.lin = lin;
        }

        public MessageIconParams(FLXMessageIconParams flx)
            : this()
        {
            this.flx = flx;
        }
    }
}
