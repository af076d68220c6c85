/*
 * Selection sort: for each index i, finds the smallest item from i onward and swaps it into i,
 * using the inherited Comparer and Swapper.
 */
using System.Collections;

namespace SimpleControls.SimpleSort
{
    public class SelectionSort : SwapSorter
    {
        public SelectionSort() : base() { }
        public SelectionSort(System.Collections.IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }
        public override void Sort(System.Collections.IList list)
        {
            int lower;
            for (int i = 0; i < list.Count; i++)
            {
                lower = i;
                for (int j = i + 1; j < list.Count; j++)
                    if (Comparer.Compare(list[j], list[lower]) < 0)
                        lower = j;

                // The swap runs even when lower equals i.
                Swapper.Swap(list, lower, i);
            }
        }
    }
}
