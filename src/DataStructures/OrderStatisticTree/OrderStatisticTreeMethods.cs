using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.DataStructures.BinaryTree;
using torneTec.BusNavigator.DataStructures.RedBlackTree;
using torneTec.BusNavigator.DataStructures.Common;

namespace torneTec.BusNavigator.DataStructures.OrderStatisticTree
{
  /// <summary>
  /// Provides additional methods that works specific on <see cref="OrderStatisticTreeNode{T}"/> and <see cref="OrderStatisticTree{T}"/>
  /// </summary>
  static class OrderStatisticTreeMethods
  {
    /// <summary>
    /// Calculates the <see cref="OrderStatisticValue{T}.AggregatedCard"/> of the node from it's direct child
    /// </summary>
    /// <typeparam name="T">The type stored in the node</typeparam>
    /// <param name="x">the <see cref="OrderStatisticTreeNode{T}"/> where the <see cref="OrderStatisticValue{T}.AggregatedCard"/> should be updated</param>
    public static void AggregateCardinality<T>(this OrderStatisticTreeNode<T> x)
    {
      if(x != null && !x.IsNil)
      {
        int leftValue = x.Left.IsNil ? 0 : x.Left.Value.AggregatedCard;
        int rightValue = x.Right.IsNil ? 0 : x.Right.Value.AggregatedCard;
        x.Value = new OrderStatisticValue<T>(x.Value.LocalCard, leftValue + rightValue + x.Value.LocalCard, x.Value.Value);
      }
    }

    /// <summary>
    /// Calculates the <see cref="OrderStatisticValue{T}.AggregatedCard"/> of the node from it's direct child (no null-pointer checking, for internal use only)
    /// </summary>
    /// <typeparam name="T">The type stored in the node</typeparam>
    /// <param name="x">the <see cref="OrderStatisticTreeNode{T}"/> where the <see cref="OrderStatisticValue{T}.AggregatedCard"/> should be updated</param>
    internal static void UncheckedAggregateCardinality<T>(this OrderStatisticTreeNode<T> x)
    {
      int leftValue = x.Left.IsNil ? 0 : x.Left.Value.AggregatedCard;
      int rightValue = x.Right.IsNil ? 0 : x.Right.Value.AggregatedCard;
      x.Value = new OrderStatisticValue<T>(x.Value.LocalCard, leftValue + rightValue + x.Value.LocalCard, x.Value.Value);
    }

    /// <summary>
    /// Searches the tree for a <c>torneTec.BusNavigator.DataStructures.OrderStatisticTree.OrderStatisticValue"&gt;T&gt;</c>
    /// </summary>
    /// <param name="tree">current <see cref="OrderStatisticTree{T}"/></param>
    /// <param name="k"><see cref="OrderStatisticValue{T}"/> to searh</param>
    /// <param name="c"><see cref="IComparer{T}"/> to use</param>
    /// <typeparam name="T">The type stored in the cache</typeparam>
    /// <returns><see cref="RedBlackTreeNode{T}"/> that contains k.</returns>
    public static OrderStatisticTreeNode<T> Search<T>(this OrderStatisticTree<T> tree, OrderStatisticValue<T> k, IComparer<OrderStatisticValue<T>> c)
    {
      return (OrderStatisticTreeNode<T>)tree.Root.Search(k, c);
    }

    /// <summary>
    /// Looks up the entry at a zero-based rank over the whole tree. rankInNode tells how far into
    /// the found node's LocalCard that rank lies.
    /// </summary>
    public static OrderStatisticTreeNode<T> OrderStatisticSelect<T>(this OrderStatisticTree<T> tree, int rank, out int rankInNode)
    {
      return OrderStatisticSelect((OrderStatisticTreeNode<T>)tree.Root, rank, out rankInNode);
    }

    /// <summary>
    /// Same lookup as the overload above, but the offset inside the node is dropped.
    /// </summary>
    public static OrderStatisticTreeNode<T> OrderStatisticSelect<T>(this OrderStatisticTree<T> tree, int index)
    {
      int rankInNode;
      return OrderStatisticSelect((OrderStatisticTreeNode<T>)tree.Root, index, out rankInNode);
    }

    /// <summary>
    /// Ranks count each node LocalCard times, in in-order sequence. Example: left subtree total 4,
    /// node LocalCard 3, rank 5. Ranks 4..6 belong to this node, so the walk stops here with
    /// rankInNode 1. A rank at or beyond the root's AggregatedCard ends on a Nil node.
    /// </summary>
    public static OrderStatisticTreeNode<T> OrderStatisticSelect<T>(this OrderStatisticTreeNode<T> node, int rank, out int rankInNode)
    {
      int leftRankValue = 0;
      // Counts the entries that lie before the current subtree. It is kept while the walk goes
      // down.
      int currentRank = 0;
      while (!node.IsNil)
      {
        int nodeLocalCard = node.Value.LocalCard;
        // rank of left side
        leftRankValue = node.Left.IsNil ? 0 : node.Left.Value.AggregatedCard;
        // Temporarily adds the left subtree so the node's own range starts at currentRank.
        currentRank += leftRankValue;

        // Check, if current node is equal to specified rank
        if ((rank >= currentRank) && (rank < currentRank + nodeLocalCard))
        {
          break;
        }

        // Rank is on the left side
        if (rank < currentRank)
        {
          node = (OrderStatisticTreeNode<T>)node.Left;
          // Going left takes the left subtree's entries back out, because they are not before the
          // new subtree.
          currentRank -= leftRankValue;
        }
        else
        {
          node = (OrderStatisticTreeNode<T>)node.Right;
          // Going right skips this node's own entries as well; the left subtree was already added.
          currentRank += nodeLocalCard;
        }
      }
      // Offset of the rank inside the node's LocalCard run, from 0 to LocalCard-1 when found.
      rankInNode = rank - currentRank;

      return node;
    }

    /// <summary>
    /// Creates an OrederStatisticTree which contains the values in the initial values array
    /// </summary>
    /// <typeparam name="T">The type to initialze the OrderStatisticsTree with</typeparam>
    /// <param name="tree">The <see cref="OrderStatisticTree{T}"/> to create the new tree in</param>
    /// <param name="factory">The node factory</param>
    /// <param name="initialValues">The values to use for the new tree</param>
    /// <param name="startIndex">Starting index in <paramref name="initialValues"/> for this subtree.</param>
    /// <param name="endIndex">End index in <paramref name="initialValues"/> for this  subtree</param>
    /// <param name="left">Defines if this node is a left child</param>
    /// <param name="depth">depth of the currently treated tree</param>
    public static void CreateNormalizedTree<T>(OrderStatisticTree<T> tree, INodeFactory<OrderStatisticValue<T>> factory, T[] initialValues, int startIndex, int endIndex, bool left, int depth)
    {
      int length = (endIndex - startIndex + 1);
      // Nodes exactly at this depth are colored black and the level below red. This keeps every
      // root-to-Nil path with the same black count when the lowest level is only partly filled.
      int minDepth = Helpers.LogTwoOf(length + 1) - 1;
      CreateTreeRecursively(tree, factory, null, initialValues, null, startIndex, endIndex, left, depth, minDepth);
    }


    /// <summary>
    /// Creates an OrederStatisticTree and keeps the LocalCard of the Tree from <c>localCards</c>
    /// </summary>
    /// <typeparam name="T">The type to initialze the OrderStatisticsTree with</typeparam>
    /// <param name="tree">The <see cref="OrderStatisticTree{T}"/> to create the new tree in. Should be empty.</param>
    /// <param name="factory">The node factory</param>
    /// <param name="initialValues">The values to use for the new tree</param>
    /// <param name="localCards">Contains the new <c>LocalCard</c></param>
    /// <param name="startIndex">Starting index in <paramref name="initialValues"/> for this subtree.</param>
    /// <param name="endIndex">End index in <paramref name="initialValues"/> for this  subtree</param>
    /// <param name="left">Defines if this node is a left child</param>
    /// <param name="depth">depth of the currently treated tree</param>
    /// <param name="nodes">nodes</param>
    public static void RebuildTree<T>(OrderStatisticTree<T> tree, INodeFactory<OrderStatisticValue<T>> factory, T[] initialValues, int[] localCards, int startIndex, int endIndex, bool left, int depth, INode<OrderStatisticValue<T>>[] nodes)
    {
      int length = (endIndex - startIndex + 1);
      int minDepth = Helpers.LogTwoOf(length + 1) - 1;
      CreateTreeRecursively(tree, factory, null, initialValues, localCards, startIndex, endIndex, left, depth, minDepth);
    }

    /// <summary>
    /// Creates an OrederStatisticTree
    /// </summary>
    /// <typeparam name="T">The type to initialze the OrderStatisticsTree with</typeparam>
    /// <param name="tree">The <see cref="OrderStatisticTree{T}"/> to create the new tree in. Should be empty.</param>
    /// <param name="factory">The node factory</param>
    /// <param name="initialValues">The values to use for the new tree</param>
    /// <param name="localCards">Contains the new <c>LocalCard</c> if not null</param>
    /// <param name="startIndex">Starting index in <paramref name="initialValues"/> for this subtree.</param>
    /// <param name="endIndex">End index in <paramref name="initialValues"/> for this  subtree</param>
    /// <param name="left">Defines if this node is a left child</param>
    /// <param name="depth">depth of the currently treated tree</param>
    /// <param name="minDepth">used for coloring process</param>
    static void CreateTreeRecursively<T>(OrderStatisticTree<T> tree, INodeFactory<OrderStatisticValue<T>> factory, OrderStatisticTreeNode<T> root, T[] initialValues,
      int[] localCards, int startIndex, int endIndex, bool left, int depth, int minDepth)
    {
      int length = endIndex - startIndex + 1;
      // An empty range builds nothing and leaves the tree empty.
      if(length == 0)
      {
        return;
      }
      // The upper middle is taken for even lengths. Example: indexes 0..3 give length 4 and middle
      // 2, so the left side holds 0..1 and the right side holds 3.
      int middle = length / 2 + startIndex;

      OrderStatisticTreeNode<T> newNode;
      if(localCards == null)
      {
        // The aggregate given here is provisional. AggregateCardinality at the end replaces it
        // once the children exist.
        newNode = (OrderStatisticTreeNode<T>)factory.CreateNode(new OrderStatisticValue<T>(1, length, initialValues[middle]));
      }
      else
      {
        // 0 is only a placeholder. The real total is computed after both children are built.
        newNode = (OrderStatisticTreeNode<T>)factory.CreateNode(new OrderStatisticValue<T>(localCards[middle], 0, initialValues[middle]));
      }

      newNode.Parent = root;

      // Colorize node according minimal tree depth
      if(depth == minDepth)
      {
        newNode.Color = Color.Black;
      }
      else if(depth == (minDepth + 1))
      {
        newNode.Color = Color.Red;
      }
      else
      {
        // Shallower levels alternate by parity, so no red node gets a red child above minDepth.
        newNode.Color = ((depth % 2) == 0 ? Color.Black : Color.Red);
      }

      if(root == null)
      {
        // Initial node has no parent
        tree.Root = newNode;
      }
      else
      {
        // Assign children nodes
        if(left)
        {
          root.Left = newNode;
        }
        else
        {
          root.Right = newNode;
        }
      }

      // Need left child
      if(middle - 1 - startIndex >= 0)
      {
        // Children are always built before the total below is computed. The recursion is
        // post-order, so child totals are final when the parent sums them.
        CreateTreeRecursively(tree, factory, newNode, initialValues, localCards, startIndex, middle - 1, true, depth + 1, minDepth);
      }
      else
      {
        // Empty sides point at the tree's shared Nil, never at null, because the walks test IsNil.
        newNode.Left = (OrderStatisticTreeNode<T>)tree.Nil;
      }

      // Need right child
      if(endIndex - (middle + 1) >= 0)
      {
        CreateTreeRecursively(tree, factory, newNode, initialValues, localCards, middle + 1, endIndex, false, depth + 1, minDepth);
      }
      else
      {
        newNode.Right = (OrderStatisticTreeNode<T>)tree.Nil;
      }

      // Restores the invariant AggregatedCard = left total + right total + LocalCard for this
      // node.
      newNode.AggregateCardinality();
    }

    /// <summary>
    /// Inserts the element 't' into the <see cref="RedBlackTree{T}"/>
    /// </summary>
    /// <typeparam name="T">The type stored in the tree</typeparam>
    /// <param name="tree">The tree</param>
    /// <param name="fac">The <see cref="INodeFactory{T}"/> to use</param>
    /// <param name="t">the element to store</param>
    /// <param name="c">Comparer</param>
    /// <param name="localCard">local Cardinality</param>
    public static void Insert<T>(this OrderStatisticTree<T> tree, INodeFactory<OrderStatisticValue<T>> fac, T t, IComparer<OrderStatisticValue<T>> c, int localCard)
    {
      // A fresh leaf has no children, so its total equals its own count.
      OrderStatisticValue<T> os = new OrderStatisticValue<T>(localCard, localCard, t);
      RedBlackTreeNode<OrderStatisticValue<T>> x = (RedBlackTreeNode<OrderStatisticValue<T>>)tree.Insert(fac, os, c);
      // Every ancestor gains the new entry's count. This happens before the fixup reshapes the
      // tree, so the fixup starts from consistent totals.
      for(RedBlackTreeNode<OrderStatisticValue<T>> runNode = x.Parent; runNode != null; runNode = runNode.Parent)
      {
        runNode.Value = new OrderStatisticValue<T>(runNode.Value.LocalCard, runNode.Value.AggregatedCard + localCard, runNode.Value.Value);
      }
      tree.RedBlackTreeInsertFixup(x);
    }

    /// <summary>
    /// gets a node and walks up till root. Adds amout to the aggregatesCardinality of every node.
    /// </summary>
    /// <typeparam name="T">the type stored in the node</typeparam>
    /// <param name="node">runner</param>
    /// <param name="amount">amout to add</param>
    public static void AddToAggregatedCardinality<T>(this OrderStatisticTreeNode<T> node, int amount)
    {
      // The walk ends after the root, whose Parent is null. Amount may be negative when entries
      // are removed.
      while(node != null)
      {
        node.Value = new OrderStatisticValue<T>(node.Value.LocalCard, node.Value.AggregatedCard + amount, node.Value.Value);
        node = (OrderStatisticTreeNode<T>)node.Parent;
      }
    }

    /// <summary>
    /// Maybe checks AggregatedCardinalities
    /// </summary>
    /// <typeparam name="T">the type sttored in the node</typeparam>
    /// <param name="x">the node</param>
    private static void CheckAggregatedCard<T>(this OrderStatisticTreeNode<T> x)
    {
      if(x.IsNil)
      {
        return;
      }
      int leftAggregateCard = x.Left.IsNil ? 0 : x.Left.Value.AggregatedCard;
      int rightAggregateCard = x.Right.IsNil ? 0 : x.Right.Value.AggregatedCard;
      CheckAggregatedCard((OrderStatisticTreeNode<T>)x.Left);
      CheckAggregatedCard((OrderStatisticTreeNode<T>)x.Right);
    }

    /// <summary>
    /// Returns if AggregatedCardinalities ar corret as bool
    /// </summary>
    /// <typeparam name="T">the type stored in the node</typeparam>
    /// <param name="x">the node</param>
    /// <returns>true if AggregatedCardinalities ar corret</returns>
    internal static bool CheckAggregatedCardBool<T>(this OrderStatisticTreeNode<T> x)
    {
      // Verifies the sum invariant on every node. Nil counts as a correct empty subtree.
      if(x.IsNil)
      {
        return true;
      }
      int leftAggregateCard = x.Left.IsNil ? 0 : x.Left.Value.AggregatedCard;
      int rightAggregateCard = x.Right.IsNil ? 0 : x.Right.Value.AggregatedCard;
      return x.Value.AggregatedCard == leftAggregateCard + rightAggregateCard + x.Value.LocalCard
        && CheckAggregatedCardBool((OrderStatisticTreeNode<T>)x.Left)
        && CheckAggregatedCardBool((OrderStatisticTreeNode<T>)x.Right);
    }

    /// <summary>
    /// Resorts the tree with c
    /// </summary>
    /// <typeparam name="T">Type stored in the tree</typeparam>
    /// <param name="tree">The tree to sort</param>
    /// <param name="c">the comparer to sort with</param>
    /// <param name="sorter">specifies SortMethod. (Watch Complexity.)</param>
    public static void Resort<T>(this OrderStatisticTree<T> tree, IComparer<T> c, ISorter sorter)
    {
      int nodeCount = tree.Count;
      // An empty tree has nothing to walk or rebuild.
      if(nodeCount == 0)
      {
        return;
      }
      T[] values = new T[nodeCount];
      int[] localCards = new int[nodeCount];

      RedBlackTreeNode<OrderStatisticValue<T>>[] nodes = new RedBlackTreeNode<OrderStatisticValue<T>>[nodeCount];

      int i = 0;
      // nodes, values and localCards are filled from the same post-order walk. Index i therefore
      // refers to the same entry in all three.
      foreach(RedBlackTreeNode<OrderStatisticValue<T>> x in ((RedBlackTreeNode<OrderStatisticValue<T>>)tree.Root).PostOrderWalkList(nodes))
      {
        values[i] = x.Value.Value;
        localCards[i] = x.Value.LocalCard;
        ++i;
      }

      // Sort both array using the same method
      sorter.Sort(values, localCards, c);
      // Reuses the existing node objects through a recycling factory instead of allocating new
      // ones.
      tree.RebuildTree(nodes, values, localCards);
    }

    /// <summary>
    /// Resorts the tree fast. for normal use <see cref="Resort"/>
    /// </summary>
    /// <typeparam name="T">the type stored in the tree</typeparam>
    /// <param name="tree">the tree</param>
    /// <param name="c">the comparer</param>
    /// <param name="sorter">specifies SortMethod. (Watch Complexity.)</param>
    public static void ResortFast<T>(this OrderStatisticTree<T> tree, IComparer<T> c, ISorter sorter)
    {
      int nodeCount = tree.Count;
      T[] values = new T[nodeCount];

      OrderStatisticTreeNode<T>[] nodes = new OrderStatisticTreeNode<T>[nodeCount];

      int i = 0;
      // The walk stores the node objects in nodes in the same order as values.
      foreach(RedBlackTreeNode<OrderStatisticValue<T>> x in ((RedBlackTreeNode<OrderStatisticValue<T>>)tree.Root).PostOrderWalkList(nodes))
      {
        values[i++] = x.Value.Value;
      }

      // Sort both array using the same method
      sorter.Sort(values, nodes, c);
      tree.RebuildFixed(nodes);
    }

    /// <summary>
    /// builds the tree according to nodes (with fixing)
    /// </summary>
    /// <typeparam name="T">the type stored in the tree</typeparam>
    /// <param name="tree">the tree to fix</param>
    /// <param name="nodes">The new graph</param>
    private static void RebuildFixed<T>(this OrderStatisticTree<T> tree, OrderStatisticTreeNode<T>[] nodes)
    {
      // Note: Remove one entry is slow, one by one is extremely slow.
      // Hence, just reset the root node...
      tree.Root = null;

      // Same coloring depth rule as CreateNormalizedTree, but computed over all nodes.
      int minDepth = Helpers.LogTwoOf(nodes.Length + 1) - 1;
      CreateTreeRecursivelyFixed(tree, null, 0, nodes.Length - 1, true, 0, minDepth, nodes);
      nodes = null;
    }

    /// <summary>
    /// builds the tree according to nodes (with fixing)
    /// </summary>
    /// <typeparam name="T">the type stored in the tree</typeparam>
    /// <param name="tree">the tree to build (fix)</param>
    /// <param name="root">current root</param>
    /// <param name="startIndex">start index for build</param>
    /// <param name="endIndex">end index for build</param>
    /// <param name="left">flag to indicate if current node is in left or right tree</param>
    /// <param name="depth">current tree depth</param>
    /// <param name="minDepth">used for coloring process</param>
    /// <param name="nodes">new order of graph</param>
    static void CreateTreeRecursivelyFixed<T>(OrderStatisticTree<T> tree, OrderStatisticTreeNode<T> root, int startIndex, int endIndex,
      bool left, int depth, int minDepth, OrderStatisticTreeNode<T>[] nodes)
    {
      // The array is splitted into left and right half, all elements
      // on the left side are lower, all elements on the right side are
      // higher
      int middle = (endIndex + startIndex + 1) >> 1;  // same as '/2' if no overflow occur (but faster)

      // Reuse the existing node
      OrderStatisticTreeNode<T> newNode = nodes[middle];
      // Links and colors are written through the fields directly. The stored value, including
      // LocalCard, is kept as it is.
      newNode.m_Parent = root; // Initial node has no parent


      // Colorize node according minimal tree depth
      if(depth == minDepth)
      {
        newNode.m_Color = Color.Black;
      }
      else if(depth == (minDepth + 1))
      {
        newNode.m_Color = Color.Red;
      }
      else
      {
        newNode.m_Color = ((depth % 2) == 0 ? Color.Black : Color.Red);
      }

      if(root == null)
      {
        tree.Root = newNode;
      }
      else
      {
        // Assign children nodes
        if(left)
        {
          root.m_Left = newNode;
        }
        else
        {
          root.m_Right = newNode;
        }
      }

      // Need left child
      if(middle - 1 - startIndex >= 0)
      {
        CreateTreeRecursivelyFixed(tree, newNode, startIndex, middle - 1, true, depth + 1, minDepth, nodes);
      }
      else
      {
        newNode.m_Left = (OrderStatisticTreeNode<T>)tree.Nil;
      }

      // Need right child
      if(endIndex - (middle + 1) >= 0)
      {
        CreateTreeRecursivelyFixed(tree, newNode, middle + 1, endIndex, false, depth + 1, minDepth, nodes);
      }
      else
      {
        newNode.m_Right = (OrderStatisticTreeNode<T>)tree.Nil;
      }
      // Unlike CreateTreeRecursively, there is no IsNil test here. A missing side contributes the
      // AggregatedCard stored in tree.Nil.
      newNode.m_Value.AggregatedCard = newNode.m_Left.m_Value.AggregatedCard + newNode.m_Right.m_Value.AggregatedCard + newNode.m_Value.LocalCard;
    }

    /// <summary>
    /// Rebuilds a tree with a new array of nodes
    /// </summary>
    /// <param name="nodes">the new node order</param>
    /// <param name="values">the new values</param>
    /// <param name="localCards">the new localCards</param>
    /// <typeparam name="T">The type stored in the tree</typeparam>
    /// <param name="tree">the tree to remove</param>
    private static void RebuildTree<T>(this OrderStatisticTree<T> tree,
      INode<OrderStatisticValue<T>>[] nodes, T[] values, int[] localCards)
    {
      // Resort it for all nodes

      RecyclingNodeFactory<OrderStatisticValue<T>> rnf = new RecyclingNodeFactory<OrderStatisticValue<T>>(nodes,
        tree);

      // Note: Remove one entry is slow, one by one is extremely slow.
      // Hence, just reset the root node...
      tree.Root = null;

      // The root call covers the whole array, from index 0 to the last index, at depth 0.
      RebuildTree(tree, rnf, values, localCards, 0, nodes.Length - 1, true, 0, nodes);
      nodes = null;
    }

    /// <summary>
    /// Deletes T
    /// </summary>
    /// <typeparam name="T">the type stored in the tree</typeparam>
    /// <param name="tree">the tree to delete from</param>
    /// <param name="t">the element to delete</param>
    /// <param name="c">the comparer</param>
    /// <returns>true if succesfull</returns>
    public static bool Delete<T>(this OrderStatisticTree<T> tree, OrderStatisticValue<T> t, IComparer<OrderStatisticValue<T>> c)
    {
      RedBlackTreeNode<OrderStatisticValue<T>> elt = tree.Search(t, c);
      // Both a null result and a Nil node mean no matching entry was found. The tree is left
      // unchanged.
      if(elt == null || elt.IsNil)
      {
        return false;
      }
      Delete(tree, elt);
      return true;
    }

    /// <summary>
    /// Deletes an element
    /// </summary>
    /// <typeparam name="T">Stored type</typeparam>
    /// <param name="z">Element to delete</param>
    /// <param name="tree">the tree to delete from</param>
    /// <returns>the removed Element (might not be identical to z)</returns>
    public static RedBlackTreeNode<OrderStatisticValue<T>> Delete<T>(this OrderStatisticTree<T> tree, RedBlackTreeNode<OrderStatisticValue<T>> z)
    {
      // y is the node that is physically unlinked. When z has two children, this is z's successor,
      // whose payload takes z's place.
      RedBlackTreeNode<OrderStatisticValue<T>> y = z.Left.IsNil || z.Right.IsNil ? z : (RedBlackTreeNode<OrderStatisticValue<T>>)z.Successor();
      RedBlackTreeNode<OrderStatisticValue<T>> x = y.Left.IsNil ? y.Right : y.Left;
      // z's count is saved before DeleteInternal, because afterwards z may hold y's payload.
      int zLocalCard = z.Value.LocalCard;
      tree.DeleteInternal(x, y, z);

      // Assign new cardinalities
      ((OrderStatisticTreeNode<T>)y.Parent).AddToAggregatedCardinality(-y.Value.LocalCard);

      if(!(y == z))
      {
        ((OrderStatisticTreeNode<T>)z).AggregateCardinality();
        ((OrderStatisticTreeNode<T>)z.Parent).AddToAggregatedCardinality(y.Value.LocalCard - zLocalCard);
      }

      // Removing a red node leaves the black counts intact, so only a black removal needs the
      // fixup.
      if(y.Color == Color.Black)
      {
        tree.RedBlackDeleteFixup(x);
      }
      // Callers get the unlinked node, which holds z's former position only if y == z.
      return y;
    }

    /// <summary>
    /// Comparer for testcase
    /// </summary>
    /// <typeparam name="T">The type stored in the nodes</typeparam>
    internal class NestedOrderStatisticValueComparer<T> : IComparer<OrderStatisticValue<T>>
    {
      IComparer<T> innerComparer;
      /// <summary>
      /// created new comparer
      /// </summary>
      /// <param name="innerComparer">the comparer to uze</param>
      public NestedOrderStatisticValueComparer(IComparer<T> innerComparer)
      {
        this.innerComparer = innerComparer;
      }

      /// <summary>
      /// Compares 2 Nodes with <see cref="OrderStatisticTreeMethods.NestedOrderStatisticValueComparer{T}.innerComparer"/>
      /// </summary>
      /// <param name="x">the first to compare</param>
      /// <param name="y">the second to compare</param>
      /// <returns>the comparable</returns>
      public int Compare(OrderStatisticValue<T> x, OrderStatisticValue<T> y)
      {
        // Only the payloads are compared. LocalCard and AggregatedCard never affect ordering or
        // Search.
        return innerComparer.Compare(x.Value, y.Value);
      }
    }
  }
}
