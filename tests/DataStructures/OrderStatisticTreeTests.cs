/*
 * Tests an order-statistic tree of ints in which every value carries a size and covers that many
 * consecutive ranks. Each test fills a tree, changes it by deleting, resizing or resorting, and
 * then builds the expected value at every rank with Ranks. AssertSelects then checks OverallSize,
 * Select and its offset at each rank, and the tree's own Check. Random inputs use fixed seeds, so
 * every run sees the same sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.BusNavigatorDataStructures.Common;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.DataStructures.OrderStatisticTree;
using Xunit;

namespace Tests.DataStructures
{
    public class OrderStatisticTreeTests
    {
        // The value found at each rank when every value v occupies size(v) consecutive ranks.
        static List<int> Ranks(IEnumerable<int> values, Func<int, int> size)
        {
            // For values 0, 1, 2 with size v % 3 + 1 this gives [0, 1, 1, 2, 2, 2]: OverallSize is
            // 6, and ranks 3 to 5 all select 2.
            return values.SelectMany(v => Enumerable.Repeat(v, size(v))).ToList();
        }

        /// <summary>
        /// The expected offset is the rank minus the first rank of its value, which IndexOf finds
        /// because equal values sit together; in [0, 1, 1, 2, 2, 2], rank 4 selects 2 with offset 4
        /// - 3 = 1.
        /// </summary>
        static void AssertSelects(OrderStatisticTree<int> tree, List<int> expected)
        {
            Assert.Equal(expected.Count, tree.OverallSize);
            for (int rank = 0; rank < expected.Count; rank++)
            {
                int offset;
                Assert.Equal(expected[rank], tree.Select(rank, out offset));
                Assert.Equal(rank - expected.IndexOf(expected[rank]), offset);
            }
            Assert.True(tree.Check());
        }

        [Fact]
        public void AddWithSizesSelectsByRank()
        {
            var tree = new OrderStatisticTree<int>(Comparers.INT_COMPARER);
            var rnd = new Random(1);
            var values = Enumerable.Range(0, 300).OrderBy(v => rnd.Next()).ToList();
            foreach (int v in values)
            {
                // Sizes cycle 1, 2, 3, so OverallSize is 100 * 6 = 600 while Count is 300.
                tree.Add(v, v % 3 + 1);
            }

            Assert.Equal(300, tree.Count);
            Assert.Equal(Enumerable.Range(0, 300), tree.All);
            AssertSelects(tree, Ranks(Enumerable.Range(0, 300), v => v % 3 + 1));
            // OverallSize is one past the last rank, so selecting it throws.
            Assert.Throws<IndexOutOfRangeException>(() => { int o; tree.Select(tree.OverallSize, out o); });
        }

        [Fact]
        public void DeleteByValueAndByRankKeepsRanks()
        {
            var tree = new OrderStatisticTree<int>(Comparers.INT_COMPARER);
            var model = new SortedSet<int>();
            var rnd = new Random(2);
            for (int i = 0; i < 400; i++)
            {
                int v = rnd.Next(1000);
                // Only values new to the model go into the tree, so the tree never gets a
                // duplicate.
                if (model.Add(v))
                {
                    tree.Add(v, v % 4 + 1);
                }
            }

            for (int i = 0; i < 150; i++)
            {
                int v = rnd.Next(1000);
                // Values are drawn from 0 to 999, so some are missing, and Delete must return
                // false just where the model does.
                Assert.Equal(model.Remove(v), tree.Delete(v));
            }
            for (int i = 0; i < 100; i++)
            {
                // The rank list is rebuilt each round because every deletion moves later ranks;
                // the model drops the whole value, so DeleteSelected must remove the element, not
                // one unit of its size.
                List<int> ranks = Ranks(model, v => v % 4 + 1);
                int rank = rnd.Next(ranks.Count);
                model.Remove(ranks[rank]);
                tree.DeleteSelected(rank);
            }

            Assert.Equal(model.Count, tree.Count);
            Assert.Equal(model, tree.All);
            AssertSelects(tree, Ranks(model, v => v % 4 + 1));
            foreach (int v in model.ToList())
            {
                Assert.True(tree.Delete(v));
            }
            Assert.Equal(0, tree.OverallSize);
            Assert.Empty(tree.All);
        }

        [Fact]
        public void SetSizeMovesLaterRanks()
        {
            var tree = new OrderStatisticTree<int>(Enumerable.Range(0, 50).ToArray(), Comparers.INT_COMPARER);
            Assert.True(tree.SetSize(10, 5));
            // Value 10 now covers five ranks, so every later rank moves by 4 and value 20 sits at
            // rank 24.
            tree.SetSizeSelected(20 + 4, 3);      // rank 24 is value 20 now
            SizedValue<int> element = tree.GetElement(30);
            // Setting Size through the element must move the tree's ranks, since the final check
            // expects value 30 to cover two.
            element.Size = 2;

            Assert.False(tree.SetSize(99, 2));
            Assert.Equal(5, tree.GetSize(10));
            Assert.Equal(3, tree.GetSizeSelected(24));
            AssertSelects(tree, Ranks(Enumerable.Range(0, 50), v => v == 10 ? 5 : v == 20 ? 3 : v == 30 ? 2 : 1));
        }

        [Fact]
        public void ResortWithComparerKeepsSizes()
        {
            var tree = new OrderStatisticTree<int>(Comparers.INT_COMPARER);
            for (int v = 0; v < 200; v++)
            {
                tree.Add(v, v % 5 + 1);
            }

            tree.Resort(Comparers.INVERSE_INT_COMPARER, new QuickSortSorter());

            Assert.Same(Comparers.INVERSE_INT_COMPARER, tree.Comparer);
            Assert.Equal(Enumerable.Range(0, 200).Reverse(), tree.All);
            AssertSelects(tree, Ranks(Enumerable.Range(0, 200).Reverse(), v => v % 5 + 1));
            // Add and Delete follow the new comparer, so 1000, the largest value, takes rank 0.
            tree.Add(1000, 2);
            Assert.True(tree.Delete(7));
            Assert.Equal(1000, tree.Select(0, out _));
            Assert.True(tree.Check());
        }

        [Fact]
        public void EmptyArraysBuildEmptyTrees()
        {
            // Each constructor form, given no values to hold, must yield an empty tree that still
            // accepts Add.
            var trees = new[]
            {
                new OrderStatisticTree<int>(new int[0], Comparers.INT_COMPARER),
                new OrderStatisticTree<int>(new[] { 5 }, 1, 0, Comparers.INT_COMPARER),
                new OrderStatisticTree<int>(new int[0], new int[0], Comparers.INT_COMPARER),
            };
            foreach (var tree in trees)
            {
                Assert.Equal(0, tree.OverallSize);
                Assert.Empty(tree.All);
                tree.Add(3, 2);
                AssertSelects(tree, new List<int> { 3, 3 });
            }
        }

        [Fact]
        public void SucceedingElementsWalkAsTheKernelsDo()
        {
            var tree = new OrderStatisticTree<int>(Comparers.INT_COMPARER);
            for (int v = 0; v < 10; v++)
            {
                tree.Add(v, 2);
            }

            int offset;
            // With every size 2, rank 7 falls in value 3 (ranks 6 and 7), so offset is 1 and the
            // walk starts at 3.
            var it = new EnumeratorIterator<SizedValue<int>>(tree.SelectSucceedingElements(7, out offset).GetEnumerator());
            var seen = new List<int>();
            // HasNext is asked twice each round; since seen must still hold every value from 3 to
            // 9, asking must not consume an element.
            while (it.HasNext && it.HasNext)
            {
                SizedValue<int> current = it.Next;
                // Only 9, the last value, has no successor.
                Assert.Equal(current.Value != 9, current.HasSuccessor);
                Assert.True(current.HasPredecessor);
                seen.Add(current.Value);
            }

            Assert.Equal(1, offset);
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9 }, seen);
            Assert.Equal(4, tree.GetElement(5).Predecessor.Value);
            Assert.True(tree.GetElement(42).IsEmpty);
            Assert.Null(tree.GetSucceedingElements(42));
        }
    }
}
