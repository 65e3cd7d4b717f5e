using System;

namespace torneTec.BusNavigator.DataStructures.OrderStatisticTree
{
    /// <summary>
    /// Stores a value of an order statistic tree node together with its local cardinality
    /// and the aggregated cardinality of its subtree.
    /// </summary>
    /// <typeparam name="T">Type of the value stored in an OrderStatisticValue</typeparam>
    public struct OrderStatisticValue<T>
    {
        /// <summary>
        /// LocalCard counts occurrences of this node's value, while AggregatedCard is the sum over
        /// the whole subtree including this node.
        /// </summary>
        public int LocalCard;
        public int AggregatedCard;
        public T Value;

        /// <summary>
        /// The caller has to keep AggregatedCard consistent with the subtree; the constructor does
        /// not check it.
        /// </summary>
        public OrderStatisticValue(int localCard, int aggregatedCard, T value)
        {
            LocalCard = localCard;
            AggregatedCard = aggregatedCard;
            Value = value;
        }
    }
}
