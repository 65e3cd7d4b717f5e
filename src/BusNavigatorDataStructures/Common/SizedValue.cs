/*
 * Exposes one node of an order statistic tree as a small handle: its stored value, its local
 * cardinality as a writable size, and its in-order neighbours reached through TreeMethods. Writing
 * Size rebuilds the node's value and passes the size difference to OrderStatisticTreeMethods so
 * the aggregated counts can follow.
 */
using torneTec.BusNavigator.DataStructures.BinaryTree;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;

namespace torneTec.BusNavigator.BusNavigatorDataStructures.Common
{
    public struct SizedValue<T>
    {
        /// <summary>
        /// This is null in a default-constructed handle, which is what IsEmpty reports; every other
        /// member dereferences it.
        /// </summary>
        private INode<OrderStatisticValue<T>> node;


        public bool IsEmpty { get { return node == null; } }

        public int Size
        {
            get
            {
                return node.Value.LocalCard;
            }
            set
            {
                int oldSize = node.Value.LocalCard;
                // For example, raising a size of 3 to 5 gives diff 2, and lowering it to 1 gives
                // diff -2.
                int diff = value - oldSize;
                node.Value = new OrderStatisticValue<T>(value, node.Value.AggregatedCard, node.Value.Value);
                // The cast throws InvalidCastException if the node is any other INode
                // implementation.
                OrderStatisticTreeMethods.AddToAggregatedCardinality((OrderStatisticTreeNode<T>)node, diff);
            }
        }

        public T Value
        {
            get { return node.Value.Value; }
        }

        public bool HasSuccessor
        {
            get
            {
                INode<OrderStatisticValue<T>> succ = TreeMethods.Successor(node);
                // Both null and a nil sentinel count as having no successor.
                return succ != null && !succ.IsNil;
            }
        }

        public bool HasPredecessor
        {
            get
            {
                INode<OrderStatisticValue<T>> pred = TreeMethods.Predecessor(node);
                return pred != null && !pred.IsNil;
            }
        }

        public SizedValue<T> Predecessor
        {
            get
            {
                // This may wrap a nil or null node; check HasPredecessor first.
                return new SizedValue<T>(TreeMethods.Predecessor(node));
            }
        }

        public SizedValue<T> Successor
        {
            get
            {
                return new SizedValue<T>(TreeMethods.Successor(node));
            }
        }


        internal SizedValue(INode<OrderStatisticValue<T>> node)
        {
            this.node = node;
        }
    }
}
