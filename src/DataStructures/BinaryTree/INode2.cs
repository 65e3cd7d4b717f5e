namespace torneTec.BusNavigator.DataStructures.BinaryTree
{
    /// <summary>
    /// Defines a basic node structure for both, balanced and unbalanced binary trees
    /// </summary>
    /// <typeparam name="N">concrete node type</typeparam>
    /// <typeparam name="T">Type of node value</typeparam>
    internal interface INode2<N, T> where N : INode2<N, T>
    {
        /// <summary>
        /// returns the value of the node
        /// </summary>
        T Value { get; set; }
        /// <summary>
        /// returns the parent node
        /// </summary>
        N Parent { get; set; }
        /// <summary>
        /// returns the left child node
        /// </summary>
        N Left { get; set; }
        /// <summary>
        /// returns the right child node
        /// </summary>
        N Right { get; set; }
        /// <summary>
        /// returns true, iff the current node is the only node in the tree
        /// </summary>
        bool IsLeaf { get; }
        /// <summary>
        /// returns true, iff the current node is the sentinel node
        /// </summary>
        bool IsNil { get; }
    }
}
