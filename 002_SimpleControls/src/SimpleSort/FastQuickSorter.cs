/*
 * Sorts an IList in two passes: a median-of-three quicksort that leaves ranges of five or fewer
 * elements unsorted, then one insertion sort over the whole list that finishes those short runs
 * cheaply. All comparisons go through Comparer and all moves through Swapper from the base class.
 */
using System.Collections ;

namespace SimpleControls.SimpleSort
{
    public class FastQuickSorter : SwapSorter
    {
        public FastQuickSorter()
            : base()
        { }

        public FastQuickSorter(IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }


        public override void Sort(IList list)
        {
            QuickSort(list, 0, list.Count - 1);
            this.InsertionSort(list, 0, list.Count - 1);
        }

        internal void QuickSort(IList list, int l, int r)
        {
            int M = 4;
            int i;
            int j;
            object v;
            // Recursion stops once r - l is 4 or less, that is five elements or fewer; with l=0,
            // r=9 it partitions, with l=0, r=4 it returns.
            if ((r - l) > M)
            {
                i = (r + l) / 2;

                if (Comparer.Compare(list[l], list[i]) > 0)
                    Swapper.Swap(list, l, i);     // Tri-Median Methode!
                if (Comparer.Compare(list[l], list[r]) > 0)
                    Swapper.Swap(list, l, r);
                if (Comparer.Compare(list[i], list[r]) > 0)
                    Swapper.Swap(list, i, r);

                j = r - 1;
                Swapper.Swap(list, i, j);       // Hide Pivot in pos r-1;
                i = l;
                v = list[j];

                // After the median step list[l] <= pivot <= list[r], so these scans stop at those
                // ends without bounds checks; i starts at l and j at r-1 because both are
                // pre-incremented.
                for (; ; )
                {
                    // Move the walls in
                    while (Comparer.Compare(list[++i], v) < 0) ;
                    while (Comparer.Compare(list[--j], v) > 0) ;

                    if (j < i) break;
                    Swapper.Swap(list, i, j);
                }
                Swapper.Swap(list, i, r - 1); // Restore pivot
                QuickSort(list, l, j);       // Sort left partition
                QuickSort(list, i + 1, r);       // Sort right partition
            }
        }

        internal void InsertionSort(IList list, int lo0, int hi0)
        {
            int i;
            int j;
            object v;

            for (i = lo0 + 1; i <= hi0; i++)
            {
                v = list[i];
                j = i;

                while (j > lo0 && Comparer.Compare(list[j - 1], v) > 0)
                {
                    Swapper.Set(list, j, j - 1);
                    j--;
                }
                list[j] = v;
            }
        }

    }
}
