using torneTec.BusNavigator.BusMonitoringControl.Data;
using torneTec.BusNavigator.Monitoring.DataService.Data;

namespace torneTec.BusNavigator.Monitoring.DataService.Kernels.Generated
{
    public partial class FLX_PDUHierarchicalByIDView<DecoderType>
    {
        /// <summary>
        /// initialValuesStart and initialValuesEnd are inclusive buffer indices.
        /// </summary>
        public FLX_PDUHierarchicalByIDView(IDataService<FLX_PDUDatagram, DecoderType> index, int initialValuesStart, int initialValuesEnd, bool inverseComparer)
            : this(index, inverseComparer)
        {
            for (int ptr = initialValuesStart; ptr <= initialValuesEnd; ++ptr)
            {
                ElementAdded(this, ptr);
            }
        }

        private void ElementAdded(object sender, int index)
        {
            KernelHelper.AddToGroup(currentIDs, new GroupValue(decoder.GetIdentifier(ref directAccess[index]), true), index, service.GetCurrentComparer(hasInverseComparer));
        }

        /// <summary>
        /// Runs before the slot is overwritten, while the decoder still sees the old message.
        /// </summary>
        private void ElementReplacing(object sender, int index)
        {
            KernelHelper.RemoveFromGroup(currentIDs, new GroupValue(decoder.GetIdentifier(ref directAccess[index])), index);
        }
    }
}
