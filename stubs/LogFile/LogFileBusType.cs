// Stands in for the host's log file library (BusNavigatorCommonTypes.LogFileBusType): the bus a log file records.
namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    public enum LogFileBusType
    {
        CAN,
        LIN,
        FLX
    }
}
