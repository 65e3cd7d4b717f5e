namespace torneTec.BusNavigator.DataStructures.BinaryTree
{
    /// <summary>
    /// Hands out the given nodes again, one per call, with the new value and both children set to
    /// the tree's sentinel; once they are used up, the tree makes new ones.
    /// </summary>
    class RecyclingNodeFactory<T> : INodeFactory<T>
    {
        private readonly INode<T>[] nodes;
        private readonly ITree<T> tree;
        private int next;

        public RecyclingNodeFactory(INode<T>[] nodes, ITree<T> tree)
        {
            this.nodes = nodes;
            this.tree = tree;
        }

        public INode<T> CreateNode(T value)
        {
            if (next >= nodes.Length)
            {
                return tree.CreateNode(value);
            }
            INode<T> node = nodes[next++];
            node.Value = value;
            node.Left = tree.Nil;
            node.Right = tree.Nil;
            return node;
        }
    }
}
