using System.Collections.Generic;

namespace torneTec.BusNavigator.DataStructures.BinaryTree
{
    /// <summary>
    /// Processing methods for binary trees built from <see cref="INode{T}"/>: empty children point
    /// at the tree's nil sentinel, the root's parent is null.
    /// </summary>
    static class TreeMethods
    {
        /// <summary>
        /// Walks down from node; returns the node holding k, or the nil (or null) where the walk
        /// ended.
        /// </summary>
        public static INode<T> Search<T>(this INode<T> node, T k, IComparer<T> c)
        {
            while (node != null && !node.IsNil)
            {
                int cmp = c.Compare(k, node.Value);
                if (cmp == 0)
                {
                    break;
                }
                node = cmp < 0 ? node.Left : node.Right;
            }
            return node;
        }

        /// <summary>
        /// Leftmost node of the subtree; a nil node is returned as it is.
        /// </summary>
        public static INode<T> Minimum<T>(this INode<T> node)
        {
            while (!node.IsNil && !node.Left.IsNil)
            {
                node = node.Left;
            }
            return node;
        }

        /// <summary>
        /// Rightmost node of the subtree; a nil node is returned as it is.
        /// </summary>
        public static INode<T> Maximum<T>(this INode<T> node)
        {
            while (!node.IsNil && !node.Right.IsNil)
            {
                node = node.Right;
            }
            return node;
        }

        /// <summary>
        /// Next node in order, or null after the last one.
        /// </summary>
        public static INode<T> Successor<T>(this INode<T> x)
        {
            if (!x.Right.IsNil)
            {
                return Minimum(x.Right);
            }
            INode<T> y = x.Parent;
            while (y != null && x == y.Right)
            {
                x = y;
                y = y.Parent;
            }
            return y;
        }

        /// <summary>
        /// Previous node in order, or null before the first one.
        /// </summary>
        public static INode<T> Predecessor<T>(this INode<T> x)
        {
            if (!x.Left.IsNil)
            {
                return Maximum(x.Left);
            }
            INode<T> y = x.Parent;
            while (y != null && x == y.Left)
            {
                x = y;
                y = y.Parent;
            }
            return y;
        }

        /// <summary>
        /// x's right child takes x's place and x becomes its left child. The sentinel's parent is
        /// left alone.
        /// </summary>
        public static void LeftRotate<T>(this ITree<T> tree, INode<T> x)
        {
            INode<T> y = x.Right;
            x.Right = y.Left;
            if (!y.Left.IsNil)
            {
                y.Left.Parent = x;
            }
            ReplaceChild(tree, x, y);
            y.Left = x;
            x.Parent = y;
        }

        /// <summary>
        /// Mirror of LeftRotate.
        /// </summary>
        public static void RightRotate<T>(this ITree<T> tree, INode<T> x)
        {
            INode<T> y = x.Left;
            x.Left = y.Right;
            if (!y.Right.IsNil)
            {
                y.Right.Parent = x;
            }
            ReplaceChild(tree, x, y);
            y.Right = x;
            x.Parent = y;
        }

        /// <summary>
        /// Puts y where x hangs: below x's parent, or as the root.
        /// </summary>
        private static void ReplaceChild<T>(ITree<T> tree, INode<T> x, INode<T> y)
        {
            y.Parent = x.Parent;
            if (x.Parent == null)
            {
                tree.Root = y;
            }
            else if (x == x.Parent.Left)
            {
                x.Parent.Left = y;
            }
            else
            {
                x.Parent.Right = y;
            }
        }

        /// <summary>
        /// Unbalanced insert: a node made by fac is hung below the leaf where the search for t
        /// ends; equal values go to the right. Returns the new node.
        /// </summary>
        public static INode<T> Insert<T>(this ITree<T> tree, INodeFactory<T> fac, T t, IComparer<T> c)
        {
            INode<T> z = fac.CreateNode(t);
            INode<T> y = null;
            INode<T> x = tree.Root;
            while (x != null && !x.IsNil)
            {
                y = x;
                x = c.Compare(t, x.Value) < 0 ? x.Left : x.Right;
            }
            z.Parent = y;
            if (y == null)
            {
                tree.Root = z;
            }
            else if (c.Compare(t, y.Value) < 0)
            {
                y.Left = z;
            }
            else
            {
                y.Right = z;
            }
            return z;
        }

        /// <summary>
        /// Unlinks y, which has at most one child x, and moves y's value into z when they differ.
        /// x's parent is set even when x is the sentinel, as the delete fixup reads it.
        /// </summary>
        public static void DeleteInternal<T>(this ITree<T> tree, INode<T> x, INode<T> y, INode<T> z)
        {
            x.Parent = y.Parent;
            if (y.Parent == null)
            {
                tree.Root = x;
            }
            else if (y == y.Parent.Left)
            {
                y.Parent.Left = x;
            }
            else
            {
                y.Parent.Right = x;
            }
            if (y != z)
            {
                z.Value = y.Value;
            }
        }

        /// <summary>
        /// Fills array with the subtree's nodes, children before their parent; the array must have
        /// at least as many slots as the subtree has nodes.
        /// </summary>
        public static INode<T>[] PostOrderWalkList<T>(INode<T> node, INode<T>[] array)
        {
            int index = 0;
            PostOrderWalkListInternal(node, array, ref index);
            return array;
        }

        private static void PostOrderWalkListInternal<T>(INode<T> node, INode<T>[] array, ref int index)
        {
            if (!node.Left.IsNil)
            {
                PostOrderWalkListInternal(node.Left, array, ref index);
            }
            if (!node.Right.IsNil)
            {
                PostOrderWalkListInternal(node.Right, array, ref index);
            }
            array[index++] = node;
        }
    }
}
