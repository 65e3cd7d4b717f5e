namespace torneTec.BusNavigator.DataStructures.BinaryTree
{
    /// <summary>
    /// Factory to create new nodes.
    /// </summary>
    public interface INodeFactory<T>
    {
        /// <summary>
        /// Creates a new node.
        /// </summary>
        INode<T> CreateNode(T value);
    }



    /// <summary>
    /// Defines a basic node structure for both, balanced and unbalanced binary trees
    /// Thsi node is managed internally, a client should only access this node.
    /// </summary>
    public interface INode<T>
    {
        /// <summary>
        /// returns the value of the node
        /// </summary>
        T Value { get; set; }
        /// <summary>
        /// returns the parent node
        /// </summary>
        INode<T> Parent { get; set; }
        /// <summary>
        /// returns the left child node
        /// </summary>
        INode<T> Left { get; set; }
        /// <summary>
        /// returns the right child node
        /// </summary>
        INode<T> Right { get; set; }
        /// <summary>
        /// returns true, iff the current node is the only node in the tree
        /// </summary>
        bool IsLeaf { get; }
        /// <summary>
        /// returns true, iff the current node is the sentinel node
        /// </summary>
        bool IsNil { get; }
    }



    /// <summary>
    /// Defines a basic tree for binary trees
    /// </summary>
    public interface ITree<T> : INodeFactory<T>
    {
        /// <summary>
        /// Removes the root element from the tree, and thus deletes all elements.
        /// </summary>
        void Clear();
        /// <summary>
        /// Returns the number of elements in the tree.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Gets or sets the root node of the tree.
        /// </summary>
        INode<T> Root { get; set; }
        /// <summary>
        /// Gets or sets the sentinal node of a tree.
        /// </summary>
        INode<T> Nil { get; }
        
        /// <summary>
        /// Turns the subtree at x to the left: x's right child takes its place and x becomes that
        /// child's left child.
        /// </summary>
        void LeftRotate(INode<T> x);
        /// <summary>
        /// Mirror of LeftRotate: x's left child takes x's place.
        /// </summary>
        void RightRotate(INode<T> x);
    }
}
