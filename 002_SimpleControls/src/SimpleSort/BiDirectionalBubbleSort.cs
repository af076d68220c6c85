/*
 * Cocktail bubble sort over an IList, using the inherited Comparer and Swapper. Each round narrows
 * the window from both ends: a forward pass carries the largest remaining item up to ubound, then
 * a backward pass carries the smallest down to lower.
 */
using System.Collections;

namespace SimpleControls.SimpleSort
{
    public class BiDirectionalBubbleSort : SwapSorter
    {
        public BiDirectionalBubbleSort() : base() { }
        public BiDirectionalBubbleSort(System.Collections.IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }
        public override void Sort(System.Collections.IList list)
        {
            int i, ubound;
            // Starts one outside each end because every round moves both bounds before scanning.
            // For three items, the first forward pass compares indexes 0-1 and 1-2.
            int lower = -1;
            ubound = list.Count;
            bool thereWereAnySwaps = true;

            while (lower < ubound & thereWereAnySwaps == true)
            {
                thereWereAnySwaps = false;
                lower++;
                ubound--;
                for (i = lower; i < ubound; i++)
                {
                    if (Comparer.Compare(list[i], list[i + 1]) > 0)
                    {
                        Swapper.Swap(list, i, i + 1);
                        thereWereAnySwaps = true;
                    }
                }
                // A forward pass with no swaps means the window is sorted, so the outer loop
                // stops.
                if (thereWereAnySwaps == true)
                {
                    for (i = ubound - 1; i >= lower; i--)
                    {
                        if (Comparer.Compare(list[i], list[i + 1]) > 0)
                        {
                            Swapper.Swap(list, i, i + 1);
                            thereWereAnySwaps = true;
                        }
                    }
                }
            }
        }
    }
}
