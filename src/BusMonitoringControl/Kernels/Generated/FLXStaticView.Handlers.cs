using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.BusMonitoringControl.Kernels.Generated
{
    public partial class FLXStaticView<DecoderType>
    {
        /// <summary>
        /// initialValuesStart and initialValuesEnd are inclusive buffer indices; they are added
        /// from the buffer's oldest entry on, so each identifier ends on its latest frame.
        /// </summary>
        public FLXStaticView(IDataService<FLXDatagram, DecoderType> index, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
            : this(index, inverseComparer)
        {
            int n = initialValuesEnd - initialValuesStart + 1;
            int offset = service.BufferIndexedValueEventSupport.Offset;
            for (int p = 0; p < n; p++)
                ElementAdded(this, initialValuesStart + (p + offset) % n);
        }

        private void ElementAdded(object sender, int index)
        {
            KernelHelper.AddLatest(service, currentMessages, currentIDs, exChildCounts, decoder.GetIdentifier(ref directAccess[index]), index);
        }

        /// <summary>
        /// Runs before the slot is overwritten, while the comparer can still read the old frame.
        /// </summary>
        private void ElementReplacing(object sender, int index)
        {
            KernelHelper.RemoveReplaced(currentMessages, currentIDs, exChildCounts, decoder.GetIdentifier(ref directAccess[index]), index);
        }

        private void ElementReplaced(object sender, int index)
        {
            ElementAdded(sender, index);
        }
    }
}
