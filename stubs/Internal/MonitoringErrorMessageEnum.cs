// Stands in for the host's MonitoringErrorMessageEnum (torneTec.BusNavigator.Internal): error codes of monitoring operations.
namespace torneTec.BusNavigator.Internal
{
    /// <summary>All codes are above 0 (callers treat 0 as no error).</summary>
    public enum MonitoringErrorMessageEnum
    {
        UnexpectedError = 3000,
        OperationFailedUnexpectedError = 3001,
        OperationFailedNotPossible = 3002,
        OperationFailedOpenDatFile = 3003,
        OperationFailedFileAccessWasDenied = 3004,
        OperationFailedFilenameIsInvalid = 3005
    }
}
