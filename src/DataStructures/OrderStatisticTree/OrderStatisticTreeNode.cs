using torneTec.BusNavigator.DataStructures.BinaryTree;
using torneTec.BusNavigator.DataStructures.RedBlackTree;

namespace torneTec.BusNavigator.DataStructures.OrderStatisticTree
{
    /// <summary>
    /// A OrderStatisticTreeNode node consists not only as a RedBlackTreeNode of the value (of T), the color and the
    /// references to the parent node and its children, but also of the count of nodes the node
    /// dominates. This informations makes order operations possible, which can be done in O(log n).
    /// </summary>
    class OrderStatisticTreeNode<T> : RedBlackTreeNode<OrderStatisticValue<T>>, INode<OrderStatisticValue<T>>
    {

        /// <summary>
        /// Fills the inherited fields directly, the same way the base constructor that takes a
        /// sentinel does; both children point at the sentinel that is passed in.
        /// </summary>
        public OrderStatisticTreeNode(OrderStatisticValue<T> value, OrderStatisticTreeNode<T> sentinel)
        {
            m_Value = value;
            m_Left = sentinel;
            m_Right = sentinel;
        }
    }
}
