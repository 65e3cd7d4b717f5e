using torneTec.BusNavigator.DataStructures.BinaryTree;
using torneTec.BusNavigator.DataStructures.Common;

namespace torneTec.BusNavigator.DataStructures.RedBlackTree
{
    /// <summary>
    /// A RedBlackTreeNode node consists of a value (of T), a color and the references
    /// to the parent node and its children.
    /// A RedBlack tree is a binary tree and a balanced tree. Due to the fact of being
    /// balanced the main operations of a search data structure: search, insert and
    /// delete are working in time O(log n).
    /// A red black tree has the following properties:
    /// - every black node must have an either black or red child.
    /// - Every red node must have a black child.
    /// - Every path from an internal node to a leaf must have the same amount of black nodes.
    /// - The root is black.
    /// - All leaves (Nil reference for nodes) are black.
    /// - All leaves are NOT stored in the tree, they merely point to the Nil reference.
    /// </summary>
    /// <typeparam name="T">The type of the data to be stored in the tree.</typeparam>
    internal class RedBlackTreeNode<T> : INode<T>, INode2<RedBlackTreeNode<T>, T>
    {
        /// <summary>
        /// Only bit 0 is read as the color; the sentinel is marked by bits 0 and 1 both being set,
        /// as IsNil shows.
        /// </summary>
        internal Color m_Color;
        internal T m_Value;
        internal RedBlackTreeNode<T> m_Parent;
        internal RedBlackTreeNode<T> m_Left;
        internal RedBlackTreeNode<T> m_Right;

        const Color colorMask = Color.Black;

        /// <summary>
        /// Used for the sentinel, which starts out black before its color is set.
        /// </summary>
        internal RedBlackTreeNode()
        {
            m_Color = Color.Black;
        }
        /// <summary>
        /// Both children start as the tree's shared sentinel and not null, so IsLeaf and the Nil
        /// checks work on a fresh node.
        /// </summary>
        public RedBlackTreeNode(T value, RedBlackTreeNode<T> sentinel)
        {
            m_Value = value;
            m_Left = sentinel;
            m_Right = sentinel;
        }
        public Color Color {
            // Masks down to bit 0, so the sentinel, whose low two bits are both set, reads as its
            // color bit.
            get { return m_Color & colorMask; }
            set
            {
                // Once a node is marked nil its color can no longer be changed, so rotations and
                // recoloring cannot change the sentinel.
                if (!IsNil)
                    m_Color = value;
            }
        }

        public RedBlackTreeNode<T> Parent {
            get { return m_Parent; }
            set { m_Parent = value; } }
        public RedBlackTreeNode<T> Left { get { return m_Left; } set { m_Left = value; } }
        public RedBlackTreeNode<T> Right { get { return m_Right; } set { m_Right = value; } }

        /// <summary>
        /// The value of the node
        /// </summary>
        public T Value { get { return m_Value; } set { m_Value = value; } }


        #region INode<T> Members
        /// <summary>
        /// The node holds a reference to its parent (is null when the node is
        /// root).
        /// </summary>
        INode<T> INode<T>.Parent { get { return m_Parent; } set { m_Parent = (RedBlackTreeNode<T>)value; } }
        /// <summary>
        /// The node holds a reference to its left child (is null if there is
        /// no left child!).
        /// </summary>
        INode<T> INode<T>.Left { get { return m_Left; } set { m_Left = (RedBlackTreeNode<T>)value; } }
        /// <summary>
        /// The node holds a reference to its right child (is null if there is
        /// no right child!).
        /// </summary>
        INode<T> INode<T>.Right { get { return m_Right; } set { m_Right = (RedBlackTreeNode<T>)value; } }
        #endregion

        #region INode2<RedBlackTreeNode<T>,T> Members
        /// <summary>
        /// A node is nil when both low bits of m_Color are set; all other colors leave at least one
        /// of them clear.
        /// </summary>
        public bool IsNil { get { return (m_Color & Color.Sentinel) == Color.Sentinel; } }
        /// <summary>
        /// Relies on the children never being null, which holds for nodes built with a sentinel.
        /// </summary>
        public bool IsLeaf { get { return Left.IsNil && Right.IsNil; } }
        #endregion
    }
}
