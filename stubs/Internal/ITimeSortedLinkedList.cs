// Stands in for the host's ITimeSortedLinkedList (torneTec.BusNavigator.Internal): one batch of time-sorted monitoring items.
using System.Collections.Generic;

namespace torneTec.BusNavigator.Internal
{
    public interface ITimeSortedLinkedList : IEnumerable<ITimeStamp>
    {
        int Count { get; }
    }
}
