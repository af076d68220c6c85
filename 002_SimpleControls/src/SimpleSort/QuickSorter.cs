using System;

namespace SimpleControls.SimpleSort
{
    /// <summary>
    /// In-place quicksort that uses the first element of each range as the pivot.
    /// </summary>
    public class QuickSorter : SwapSorter
    {
        public QuickSorter() : base() { }
        public QuickSorter(System.Collections.IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }

        /// <summary>
        /// An empty list calls Sort(0, -1), which does nothing because lower is not less than
        /// upper.
        /// </summary>
        public override void Sort(System.Collections.IList array)
        {
            this.Sort(array, 0, array.Count - 1);
        }
        // sort from lower to upper, inclusve
        public void Sort(System.Collections.IList array, int lower, int upper)
        {
            if (lower < upper)
            {
                // The pivot is already at its final index, so neither recursive range includes it.
                // Already sorted input gives one empty side on every call.
                int pivot = Pivot(array, lower, upper);
                Sort(array, lower, pivot - 1);
                Sort(array, pivot + 1, upper);
            }
        }

        // returns the position where it is sorted
        internal int Pivot(System.Collections.IList array, int lower, int upper)
        {
            // Scanning starts one past the pivot, which stays at lower until the final swap.
            int down = lower + 1;
            Object pivot = array[lower];
            int up = upper;

            for (; ; )
            {
                // move down onwards until its value is larger than the pivot
                // pre-condition of loop: down<=up
                while (down <= up && Comparer.Compare(array[down], pivot) <= 0)
                    down++;

                // move up backwards until its value is lesser than the pivot
                while (down <= up && Comparer.Compare(array[up], pivot) > 0)
                    up--;


                if (down < up)
                {
                    Swapper.Swap(array, down, up);
                    down++;
                    up--;
                }
                else
                    break; // then down==up+1, and the list is partitioned.
            }
            // up ends on the last element <= pivot. Example: [3,1,4,2] partitions to [3,1,2,4]
            // with up = 2, and this swap gives [2,1,3,4], returning 2.
            Swapper.Swap(array, lower, up);
            return up;
        }
    }
}
