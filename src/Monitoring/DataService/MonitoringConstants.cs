/*
 * Holds constants for monitoring: placeholder text, a block size, names for special rows, the
 * default sort property and the default column width.
 */
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.Monitoring.DataService
{
    public static class MonitoringConstants
    {
        public const string UNKNOWN = "---";

        public const int PARALLEL_BLOCK_SIZE = 8192;
        public const string ERROR_FRAME_NAME = "<error frame>";
        public const string BUS_STATUS_NAME = "<bus status>";

        public const Property DefaultSortingProperty = Property.MonitorTimestamp;
        public const int DEFAULT_COLUMN_WIDTH = 75;
    }
}
