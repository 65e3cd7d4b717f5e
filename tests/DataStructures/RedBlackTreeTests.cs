/*
 * Tests RedBlackTree<int> against a SortedSet through random adds and deletes. It then checks
 * Resort to a descending comparer, with Add afterwards. Finally it runs four kinds of empty tree,
 * one of them a RedBlackTreeHeap, through Resort and Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.Interface;
using torneTec.BusNavigator.DataStructures.RedBlackTree;
using Xunit;

namespace Tests.DataStructures
{
    public class RedBlackTreeTests
    {
        [Fact]
        public void AddAndDeleteFollowASortedSet()
        {
            var tree = new RedBlackTree<int>(Comparers.INT_COMPARER);
            var model = new SortedSet<int>();
            var rnd = new Random(3);
            for (int i = 0; i < 3000; i++)
            {
                int v = rnd.Next(500);
                // Two steps in three add and one deletes, over values 0 to 499, so repeated values
                // and deletes of missing values both occur; only values new to the model reach the
                // tree.
                if (rnd.Next(3) > 0)
                {
                    if (model.Add(v))
                    {
                        tree.Add(v);
                    }
                }
                else
                {
                    Assert.Equal(model.Remove(v), tree.Delete(v));
                }
            }

            Assert.Equal(model.Count, tree.Count);
            Assert.Equal(model, tree.All);
            Assert.Equal(model.Min, tree.Minimum);
            Assert.Equal(model.Max, tree.Maximum);
            int probe = model.ElementAt(model.Count / 2);
            // GetSuccessors and GetPredecessors start at the probe itself and walk up or down; for
            // -1, a value not in the tree, GetSuccessors gives nothing.
            Assert.Equal(model.Where(v => v >= probe), tree.GetSuccessors(probe));
            Assert.Equal(model.Where(v => v <= probe).Reverse(), tree.GetPredecessors(probe));
            Assert.Empty(tree.GetSuccessors(-1));

            foreach (int v in model)
            {
                Assert.True(tree.Contains(v));
                Assert.True(tree.Delete(v));
            }
            // The probe was removed in the loop above, like every other value.
            Assert.False(tree.Contains(probe));
            Assert.Empty(tree.All);
        }

        [Fact]
        public void ResortOrdersByTheNewComparer()
        {
            var tree = new RedBlackTree<int>(Enumerable.Range(0, 100).ToArray(), Comparers.INT_COMPARER);
            tree.Add(100);
            Assert.True(tree.Delete(50));

            tree.Resort(Comparers.INVERSE_INT_COMPARER, new QuickSortSorter());

            var expected = Enumerable.Range(0, 101).Where(v => v != 50).Reverse().ToList();
            Assert.Equal(expected, tree.All);
            tree.Add(50);
            // After Resort the tree is descending: 50 is added back between 51 and 49, and Maximum
            // is 0, the last value in this order.
            Assert.Equal(new[] { 51, 50, 49 }, tree.GetSuccessors(51).Take(3));
            Assert.Equal(0, tree.Maximum);
            Assert.Equal(101, tree.Count);
        }

        [Fact]
        public void EmptyTreesBuildAndResort()
        {
            var built = new RedBlackTree<int>(new int[0], Comparers.INT_COMPARER);
            var emptied = new RedBlackTree<int>(new[] { 1 }, Comparers.INT_COMPARER);
            Assert.True(emptied.Delete(1));
            var heap = new RedBlackTreeHeap<int>(new int[0], Comparers.INT_COMPARER);

            // Each tree is cast to ISorted<int> for Resort; afterwards 2 sorts before 1 under the
            // inverse comparer.
            foreach (var tree in new[] { built, emptied, new RedBlackTree<int>(Comparers.INT_COMPARER), heap })
            {
                ((ISorted<int>)tree).Resort(Comparers.INVERSE_INT_COMPARER, new QuickSortSorter());
                Assert.Empty(tree.All);
                tree.Add(1);
                tree.Add(2);
                Assert.Equal(new[] { 2, 1 }, tree.All);
            }
        }
    }
}
