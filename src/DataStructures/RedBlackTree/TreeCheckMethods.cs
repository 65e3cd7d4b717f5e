using System.Collections.Generic;
using torneTec.BusNavigator.DataStructures.BinaryTree;

namespace torneTec.BusNavigator.DataStructures.RedBlackTree
{
    /// <summary>
    /// Verifies the red-black rules of a tree.
    /// </summary>
    static class TreeCheckMethods
    {
        /// <summary>
        /// True when the root is black, parent links match, the values are in order under c, no
        /// red node has a red child and every path to a leaf crosses the same number of black
        /// nodes. An empty tree passes.
        /// </summary>
        public static bool CheckRedBlackTree<T>(ITree<T> tree, IComparer<T> c)
        {
            RedBlackTreeNode<T> root = (RedBlackTreeNode<T>)tree.Root;
            if (root == null || root.IsNil)
            {
                return true;
            }
            int blackHeight;
            if (root.Parent != null || root.Color != Color.Black || !CheckNode(root, out blackHeight))
            {
                return false;
            }
            // In-order neighbours must not be out of order.
            for (INode<T> n = TreeMethods.Minimum<T>(root), s; (s = TreeMethods.Successor(n)) != null; n = s)
            {
                if (c.Compare(n.Value, s.Value) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool CheckNode<T>(RedBlackTreeNode<T> node, out int blackHeight)
        {
            blackHeight = 1;
            if (node.IsNil)
            {
                return true;
            }
            int left, right;
            if (!CheckNode(node.Left, out left) || !CheckNode(node.Right, out right) || left != right)
            {
                return false;
            }
            foreach (RedBlackTreeNode<T> child in new[] { node.Left, node.Right })
            {
                if (!child.IsNil && (child.Parent != node || (node.Color == Color.Red && child.Color == Color.Red)))
                {
                    return false;
                }
            }
            blackHeight = left + (node.Color == Color.Black ? 1 : 0);
            return true;
        }
    }
}
