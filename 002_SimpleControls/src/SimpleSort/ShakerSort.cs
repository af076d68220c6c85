/*
 * Each round finds the smallest and largest items between lower and upper, swaps them to the two
 * ends, then narrows the range by one at each end.
 */
namespace SimpleControls.SimpleSort
{
    public class ShakerSort : SwapSorter
    {
        public ShakerSort() : base() { }
        public ShakerSort(System.Collections.IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }
        public override void Sort(System.Collections.IList list)
        {
            int i;
            int lower = 0;
            int upper = list.Count - 1;
            while (lower < upper)
            {
                int j = lower;
                int k = lower;
                for (i = lower + 1; i <= upper; i++)
                    if (Comparer.Compare(list[i], list[j]) < 0)
                        j = i;
                    else if (Comparer.Compare(list[i], list[k]) > 0)
                        k = i;

                Swapper.Swap(list, j, lower);

                // If the largest item sat at lower, the first swap moved it to j. For [3,1,2], j=1
                // and k=0: the first swap gives [1,3,2], then swapping j with upper gives [1,2,3].
                if (k == lower)
                    // had to swap lower with j, so we need to pick up that element
                    Swapper.Swap(list, j, upper);
                else
                    Swapper.Swap(list, k, upper);

                lower++;
                upper--;
            }
        }
    }
}
