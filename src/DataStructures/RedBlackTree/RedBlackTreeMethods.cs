/*
 * Keeps a red-black tree ordered and balanced. Resort detaches every node, sorts the values and
 * rebuilds a balanced tree from the same nodes through CreateTreeRecursively, which places the
 * middle of each sorted slice and colors nodes by depth. Insert and delete let TreeMethods do the
 * plain binary-tree work, then restore the coloring with fixup loops that recolor and rotate.
 */
using System;
using System.Collections.Generic;

using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.BinaryTree;

namespace torneTec.BusNavigator.DataStructures.RedBlackTree
{
	static class RedBlackTreeMethods
	{
		#region create sorted
		public static void Resort<T>(RedBlackTree<T> tree, ISorter sorter)
		{
			int count = tree.Count;			
			// An empty tree has nothing to walk or rebuild.
			if (count == 0) return;
			T[] values = new T[count];
			INode<T>[] nodes = new INode<T>[count];
			int index = 0;
			// Each visited node is cut loose (no parent, Nil children) and its value copied out,
			// so the nodes array holds detached nodes ready to be handed out again.
			foreach (var node in TreeMethods.PostOrderWalkList<T>(tree.Root, nodes))
			{
				node.Parent = null;
				node.Left = tree.Nil;
				node.Right = tree.Nil;
				values[index] = node.Value;
				index++;
			}
			sorter.Sort<T>(values, tree.Comparer);
			INodeFactory<T> fac = new RecyclingNodeFactory<T>(nodes, tree);
			// The top call covers the whole slice 0..count-1 with no parent and depth 0, and
			// passes a coloring depth derived from count + 1 through LogTwoOf.
			CreateTreeRecursively<T>(tree, fac, null, values, 0, count - 1, true, 0, 0, Helpers.LogTwoOf(values.Length+1) - 1);
		}

		/// <summary>
		/// Builds a balanced subtree from the sorted slice startIndex..endIndex, using the middle
		/// element as the subtree root; an empty slice builds nothing.
		/// </summary>
		public static void CreateTreeRecursively<T>(RedBlackTree<T> tree, INodeFactory<T> factory, RedBlackTreeNode<T> root, T[] initialValues, int startIndex, int endIndex, bool left, int depth, int blackCount, int minDepth)
		{
			int count = (endIndex - startIndex) + 1;
			if (count == 0) return;
			// The middle index rounds up: slice 0..6 (count 7) picks 3, and slice 0..3 (count 4)
			// picks 2, leaving two elements on the left and one on the right.
			int mid = ((count / 2) + startIndex);
			RedBlackTreeNode<T> node = (RedBlackTreeNode<T>)factory.CreateNode(initialValues[mid]);
			node.Parent = root;
			// Depth minDepth is black and minDepth + 1 is red; other depths alternate, even black
			// and odd red, so for minDepth 0 the root is black, depth 1 red and depth 2 black.
			if (depth == minDepth)
			{
				node.Color = Color.Black;
				blackCount++;
			}
			else if (depth == minDepth + 1)
			{
				node.Color = Color.Red;
			}
			else if (depth % 2 == 0)
			{
				node.Color = Color.Black;
				blackCount++;
			}
			else
			{
				node.Color = Color.Red;
			}

			if (root == null)
			{
				tree.Root = node;
			}
			else if (left)
			{
				root.Left = node;
			}
			else
			{
				root.Right = node;
			}
			if ((mid-1) - startIndex >= 0)
			{
				CreateTreeRecursively<T>(tree, factory, node, initialValues, startIndex, (mid-1), true, depth + 1, blackCount, minDepth);
			}
			if (endIndex - (mid + 1) >= 0)
			{
				CreateTreeRecursively<T>(tree, factory, node, initialValues, (mid + 1), endIndex, false, depth + 1, blackCount, minDepth);
			}
		}
		#endregion

		#region Traversion
		/// <summary>
		/// Fills array with the subtree under node in post-order (left, right, node) from slot 0
		/// and returns the same array; it needs at least as many slots as the subtree has nodes,
		/// and node itself must not be Nil.
		/// </summary>
		public static RedBlackTreeNode<T>[]PostOrderWalkList<T> (this RedBlackTreeNode<T> node, RedBlackTreeNode<T>[] array)
        {
            var index = 0;

            PostOrderWalkListInternal(node, array, ref index);

            return array;
        }

        private static void PostOrderWalkListInternal<T>(this RedBlackTreeNode<T> node, RedBlackTreeNode<T>[] array, ref int index)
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
		#endregion

		#region RedBlack-Tree Insert and Delete operations
		/// <summary>
		/// Restores the red-black rules after x was linked in as a leaf: x is colored red, and
		/// while its parent is also red the loop either recolors around a red uncle, moving the
		/// problem two levels up, or rotates once or twice, which ends the loop.
		/// </summary>
		public static void RedBlackTreeInsertFixup<T>(this RedBlackTree<T> tree, RedBlackTreeNode<T> x)
		{			
			x.Color = Color.Red;
			while (x.Parent != null && x.Parent.Color == Color.Red)
			{	
				// A red parent is never the root, since the root is black, so the grandparent
				// exists here.
				if (x.Parent == x.Parent.Parent.Left)
				{
					RedBlackTreeNode<T> y = x.Parent.Parent.Right;
					if (!y.IsNil && y.Color == Color.Red)
					{
						x.Parent.Color = Color.Black;
						y.Color = Color.Black;
						x.Parent.Parent.Color = Color.Red;
						x = x.Parent.Parent;
					}
					else
					{
						if (x == x.Parent.Right)
						{
							x = x.Parent;
							tree.LeftRotate(x);
						}
						x.Parent.Color = Color.Black;
						x.Parent.Parent.Color = Color.Red;
						tree.RightRotate(x.Parent.Parent);
					}
				}
				else
				{
					RedBlackTreeNode<T> y = x.Parent.Parent.Left;
					if (!y.IsNil && y.Color == Color.Red)
					{
						x.Parent.Color = Color.Black;
						y.Color = Color.Black;
						x.Parent.Parent.Color = Color.Red;
						x = x.Parent.Parent;
					}
					else
					{
						if (x == x.Parent.Left)
						{
							x = x.Parent;
							tree.RightRotate(x);
						}
						x.Parent.Color = Color.Black;
						x.Parent.Parent.Color = Color.Red;
						tree.LeftRotate(x.Parent.Parent);
					}
				}
			}			
			((RedBlackTreeNode<T>)tree.Root).Color = Color.Black;
		}

		public static void RedBlackInsert<T>(this RedBlackTree<T> tree, INodeFactory<T> fac, T t, IComparer<T> c)
		{			
			RedBlackTreeNode<T> node = (RedBlackTreeNode<T>)TreeMethods.Insert<T>(tree, fac, t, c);
			RedBlackTreeInsertFixup(tree, node);
		}

		public static void RedBlackInsert<T>(this RedBlackTree<T> tree, T t, IComparer<T> c)
		{			
			RedBlackTreeNode<T> node = (RedBlackTreeNode<T>)TreeMethods.Insert<T>(tree, tree, t, c);			
			RedBlackTreeInsertFixup(tree, node);
		}

		/// <summary>
		/// x carries an extra black after a black node was removed, and w is its sibling. The loop
		/// recolors or rotates until x is red, in which case it is painted black at the end, or
		/// reaches the root; assigning the root to x after the final rotation ends it.
		/// </summary>
		public static void RedBlackDeleteFixup<T>(this RedBlackTree<T> tree, RedBlackTreeNode<T> x)
		{			
			while (x != tree.Root && x.Color == Color.Black)
			{
				if (x == x.Parent.Left)
				{
					RedBlackTreeNode<T> w = x.Parent.Right;
					if (w.Color == Color.Red)
					{
						w.Color = Color.Black;
						x.Parent.Color = Color.Red;
						tree.LeftRotate(x.Parent);
						w = x.Parent.Right;
					}
					if (w.Left.Color == Color.Black && w.Right.Color == Color.Black)
					{
						w.Color = Color.Red;                        
                        x = x.Parent;
					}
					else
					{
						if (w.Right.Color == Color.Black)
						{
							w.Left.Color = Color.Black;
							w.Color = Color.Red;
							tree.RightRotate(w);                            
                            w = x.Parent.Right;
						}						
						w.Color = x.Parent.Color;
						x.Parent.Color = Color.Black;
						w.Right.Color = Color.Black;
						tree.LeftRotate(x.Parent);                        
                        x = (RedBlackTreeNode<T>)tree.Root;
					}
				}
				else
				{
					RedBlackTreeNode<T> w = x.Parent.Left;
					if (w.Color == Color.Red)
					{
						w.Color = Color.Black;
						x.Parent.Color = Color.Red;
						tree.RightRotate(x.Parent);						
                        w = x.Parent.Left;
					}
					if (w.Right.Color == Color.Black && w.Left.Color == Color.Black)
					{
						w.Color = Color.Red;						
                        x = x.Parent;
					}
					else
					{
						if (w.Left.Color == Color.Black)
						{
							w.Right.Color = Color.Black;
							w.Color = Color.Red;
							tree.LeftRotate(w);							
                            w = x.Parent.Left;
						}						
						w.Color = x.Parent.Color;
						x.Parent.Color = Color.Black;
						w.Left.Color = Color.Black;
						tree.RightRotate(x.Parent);                        
                        x = (RedBlackTreeNode<T>)tree.Root;
					}
				}
			}			
			x.Color = Color.Black;
		}

		public static bool RedBlackDelete<T>(this RedBlackTree<T> tree, T t, IComparer<T> c)
		{						
			RedBlackTreeNode<T> node = (RedBlackTreeNode<T>)TreeMethods.Search<T>(tree.Root, t, c);

			if (node == null || node.IsNil) return false;

			RedBlackDelete(tree, node);
            return true;
		}

        public static void RedBlackDelete<T>(this RedBlackTree<T> tree, RedBlackTreeNode<T> z)
		{
            // y is the node actually unlinked: z itself when it has at most one child, otherwise
            // z's successor; x is y's only child or Nil.
            var y = z.Left.IsNil || z.Right.IsNil ? z : (RedBlackTreeNode<T>)TreeMethods.Successor<T>(z);
            var x = y.Left.IsNil ? y.Right : y.Left;
            
            TreeMethods.DeleteInternal( tree, x, y, z );

			// Removing a red node keeps every black height, so only a black y needs the fixup.
			if (y.Color == Color.Black)
				RedBlackDeleteFixup(tree, x);
		}
		#endregion

	}
}
