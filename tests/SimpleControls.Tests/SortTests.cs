/*
 * Checks that every SwapSorter subclass sorts correctly and uses the comparer and swapper plugged
 * into it. Sorters supplies one instance of each algorithm to the xUnit theory, which sorts many
 * random lists and compares each result with List.Sort. The remaining facts cover Max with default
 * and plugged comparers, and the null checks of the constructor and of the Comparer setter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleControls.SimpleSort;
using Xunit;

namespace SimpleControls.Tests
{
    public class SortTests
    {
        /// <summary>
        /// MemberData needs one object[] per case; each case gets a new sorter, so no sorter is
        /// shared between cases.
        /// </summary>
        public static IEnumerable<object[]> Sorters()
        {
            yield return new object[] { new BiDirectionalBubbleSort() };
            yield return new object[] { new ComboSort11() };
            yield return new object[] { new DoubleStorageMergeSort() };
            yield return new object[] { new FastQuickSorter() };
            yield return new object[] { new HeapSort() };
            yield return new object[] { new InPlaceMergeSort() };
            yield return new object[] { new InsertionSort() };
            yield return new object[] { new OddEvenTransportSorter() };
            yield return new object[] { new QuickSortWithBubbleSort() };
            yield return new object[] { new QuickSorter() };
            yield return new object[] { new SelectionSort() };
            yield return new object[] { new ShakerSort() };
            yield return new object[] { new ShearSorter() };
            yield return new object[] { new ShellSort() };
        }

        [Theory]
        [MemberData(nameof(Sorters))]
        public void EverySorterSortsAscending(SwapSorter sorter)
        {
            // Seed 7 makes the lists the same on every run; sizes 0 to 59 with five lists each and
            // values below 50 cover the empty list, single items and many duplicates.
            var random = new Random(7);
            for (int size = 0; size < 60; size++)
                for (int rep = 0; rep < 5; rep++)
                {
                    var list = new List<int>();
                    for (int i = 0; i < size; i++)
                        list.Add(random.Next(50));
                    var expected = new List<int>(list);
                    expected.Sort();

                    sorter.Sort(list);

                    // The message names the failing sorter class and the list size.
                    Assert.True(expected.SequenceEqual(list), sorter.GetType().Name + " size " + size);
                }
        }

        class Descending : IComparer
        {
            /// <summary>
            /// Swapping the operands inverts the order: Compare(3, 9) calls 9.CompareTo(3), which
            /// is positive, so 3 sorts after 9.
            /// </summary>
            public int Compare(object x, object y) { return ((IComparable)y).CompareTo(x); }
        }

        class CountingSwap : DefaultSwap, ISwap
        {
            public int Swaps;
            /// <summary>
            /// Counts each swap the sorter makes through ISwap; the unqualified Swap call binds to
            /// the inherited DefaultSwap method, not back to this explicit one, so it doesn't
            /// recurse.
            /// </summary>
            void ISwap.Swap(IList list, int i, int j) { Swaps++; Swap(list, i, j); }
        }

        [Fact]
        public void PluggedComparerAndSwapperAreUsed()
        {
            var swapper = new CountingSwap();
            var list = new ArrayList { 3, 9, 1, 7 };

            new QuickSorter(new Descending(), swapper).Sort(list);

            Assert.Equal(new ArrayList { 9, 7, 3, 1 }, list);
            // A nonzero count shows the sorter swapped through the plugged swapper and not on its
            // own.
            Assert.True(swapper.Swaps > 0);

            // Items need not be IComparable when a comparer is plugged in.
            var pairs = new ArrayList { new KeyValuePair<int, string>(2, "b"), new KeyValuePair<int, string>(1, "a") };
            // KeyValuePair is not IComparable, so this sort can succeed only through the plugged
            // comparer, which orders by Key.
            new DoubleStorageMergeSort(Comparer<KeyValuePair<int, string>>.Create((x, y) => x.Key.CompareTo(y.Key)), new DefaultSwap()).Sort(pairs);
            Assert.Equal("a", ((KeyValuePair<int, string>)pairs[0]).Value);
        }

        [Fact]
        public void MaxUsesTheComparerAndRejectsAnEmptyList()
        {
            var list = new ArrayList { 4, 11, 2 };
            Assert.Equal(11, new HeapSort().Max(list));
            // Max follows the plugged comparer: with Descending the "largest" is 2, the smallest
            // number.
            Assert.Equal(2, new HeapSort(new Descending(), new DefaultSwap()).Max(list));
            Assert.Equal(11, new DefaultSwap().Max(list));
            // Max of an empty list throws ArgumentException instead of returning a value.
            Assert.Throws<ArgumentException>(() => new ShellSort().Max(new ArrayList()));
        }

        [Fact]
        public void NullComparerOrSwapperIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new ShellSort(null, new DefaultSwap()));
            Assert.Throws<ArgumentNullException>(() => new ShellSort(new ComparableComparer(), null));
            // The Comparer setter rejects null just as the constructor does.
            Assert.Throws<ArgumentNullException>(() => new ShellSort().Comparer = null);
        }
    }
}
