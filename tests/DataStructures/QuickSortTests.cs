/*
 * Tests QuickSortSorter against LINQ ordering: plain int arrays at sizes picked to reach its
 * different paths, keys with values carried along, a sub-range, an indirect Int32 column comparer,
 * and Check throwing on an unsorted array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.DataStructures.Common;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;
using Xunit;

namespace Tests.DataStructures
{
    public class QuickSortTests
    {
        static int[] RandomValues(int count, int seed, int range)
        {
            var rnd = new Random(seed);
            return Enumerable.Range(0, count).Select(i => rnd.Next(range)).ToArray();
        }

        [Theory]
        [InlineData(20)]        // insertion sort
        [InlineData(5000)]      // sequential quick sort
        [InlineData(300000)]    // parallel, from Constants.SEQUENTIAL_THRESHOLD on
        public void SortsValues(int count)
        {
            var sorter = new QuickSortSorter();
            // The seed is the count, so each size has fixed data, and the range of count / 3 + 1
            // forces many equal values.
            int[] values = RandomValues(count, count, count / 3 + 1);
            int[] expected = values.OrderBy(v => v).ToArray();

            sorter.Sort(values, Comparers.INT_COMPARER);

            Assert.Equal(expected, values);
            sorter.Check(values, Comparers.INT_COMPARER);
        }

        [Theory]
        [InlineData(5000)]
        [InlineData(300000)]
        public void ValuesFollowTheirKeys(int count)
        {
            int[] keys = RandomValues(count, 7, int.MaxValue);
            string[] values = keys.Select(k => k.ToString()).ToArray();

            new QuickSortSorter().Sort(keys, values, Comparers.INVERSE_INT_COMPARER);

            // Each value is its key as text, so after sorting every value must still sit beside
            // its own key.
            Assert.Equal(keys.Select(k => k.ToString()), values);
            new QuickSortSorter().Check(keys, Comparers.INVERSE_INT_COMPARER);
        }

        [Fact]
        public void SortsOnlyTheRange()
        {
            int[] values = { 9, 8, 7, 6, 5, 4, 3 };

            // From index 2, the three elements 7, 6, 5 are sorted to 5, 6, 7; the rest stay as
            // they were.
            new QuickSortSorter().Sort(values, 2, 3, Comparers.INT_COMPARER);

            Assert.Equal(new[] { 9, 8, 5, 6, 7, 4, 3 }, values);
        }

        /// <summary>
        /// Rows of an Int32 column sort by their values also where a difference would overflow.
        /// </summary>
        [Fact]
        public void Int32ColumnRowsSortByValuesFarApart()
        {
            var column = new Int32IndirectComparer();
            // rows are indexes into these values; sorted by value, the order is MinValue at row 3,
            // -2 at row 1, 0 at row 2 and MaxValue at row 0.
            column.Initialize(new[] { int.MaxValue, -2, 0, int.MinValue });
            int[] rows = { 0, 1, 2, 3 };

            new QuickSortSorter().Sort(rows, Comparer<int>.Create(column.Compare));

            Assert.Equal(new[] { 3, 1, 2, 0 }, rows);
        }

        [Fact]
        public void CheckRejectsUnsortedValues()
        {
            Assert.Throws<ArgumentException>(() => new QuickSortSorter().Check(new[] { 1, 3, 2 }, Comparers.INT_COMPARER));
        }
    }
}
