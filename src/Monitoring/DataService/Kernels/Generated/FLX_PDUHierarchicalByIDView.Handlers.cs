using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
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

        /// <summary>
        /// The message joins the group of its identifier; a new identifier gets a collapsed group.
        /// </summary>
        private void ElementAdded(object sender, int index)
        {
            GroupValue key = new GroupValue(decoder.GetIdentifier(ref directAccess[index]), true);
            SizedValue<Pair<GroupValue, IIndexedSorted<int>>> group = currentIDs.GetElement(new Pair<GroupValue, IIndexedSorted<int>>(key, null));
            if (group.IsEmpty)
            {
                IIndexedSorted<int> messages = new OrderStatisticTree<int>(service.GetCurrentComparer(hasInverseComparer));
                messages.Add(index);
                currentIDs.Add(new Pair<GroupValue, IIndexedSorted<int>>(key, messages), 1);
            }
            else
            {
                group.Value.b.Add(index);
                // An expanded group shows the new message row as well.
                if (group.Size > 1)
                {
                    group.Size += 1;
                }
            }
        }

        /// <summary>
        /// Runs before the slot is overwritten, while the comparer and the decoder still see the
        /// old message; a group whose last message goes is removed.
        /// </summary>
        private void ElementReplacing(object sender, int index)
        {
            GroupValue key = new GroupValue(decoder.GetIdentifier(ref directAccess[index]));
            SizedValue<Pair<GroupValue, IIndexedSorted<int>>> group = currentIDs.GetElement(new Pair<GroupValue, IIndexedSorted<int>>(key, null));
            if (group.IsEmpty || !group.Value.b.Contains(index))
            {
                return;
            }
            int rows = group.Value.b.GetSize(index);
            group.Value.b.Delete(index);
            if (group.Value.b.Count == 0)
            {
                currentIDs.Delete(group.Value);
            }
            else if (group.Size > 1)
            {
                group.Size -= rows;
            }
        }
    }
}
