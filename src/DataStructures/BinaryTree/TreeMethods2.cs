/*
 * Writes a subtree's nodes into a caller-supplied array in post-order, children before their
 * parent, with a shared ref index marking the next free slot.
 */
using System.Runtime.CompilerServices;

namespace torneTec.BusNavigator.DataStructures.BinaryTree
{
    /// <summary>
    /// Collection of processing methods for specific and/or order statistic trees.
    /// </summary>
    static class TreeMethods2
    {
        public static N[] PostOrderWalkList<N, T>(this N node, N[] array) where N : INode2<N, T>
        {
            int index = 0;
            PostOrderWalkListInternal<N, T>(node, array, ref index);
            return array;
        }

        private static void PostOrderWalkListInternal<N, T>(this N node, N[] array, ref int index) where N : INode2<N, T>
        {
            if (!node.Left.IsNil)
            {
                PostOrderWalkListInternal<N, T>(node.Left, array, ref index);
            }

            if (!node.Right.IsNil)
            {
                PostOrderWalkListInternal<N, T>(node.Right, array, ref index);
            }

            // The array must hold every node of the subtree, or this write throws
            // IndexOutOfRangeException; nil children are skipped, so only real nodes are stored.
            array[index++] = node;
        }
    }
}
