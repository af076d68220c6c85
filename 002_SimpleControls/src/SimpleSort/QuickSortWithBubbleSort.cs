namespace SimpleControls.SimpleSort
{
    /// <summary>
    /// Quicksort with a middle-element pivot. Ranges with at most 17 elements are finished by
    /// bubble sort.
    /// </summary>
    public class QuickSortWithBubbleSort : SwapSorter
    {
        public QuickSortWithBubbleSort() : base() { }
        public QuickSortWithBubbleSort(System.Collections.IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }
        public override void Sort(System.Collections.IList list)
        {
            // An empty list gives QuickSort(0, -1). The difference -1 is <= 16, and BubbleSort's loop
            // does not run because -1 is not greater than 0.
            QuickSort(list, 0, list.Count - 1); 
        }

        /// <summary>
        /// Bubble sort over the inclusive range [low, high]. After each outer pass, the largest
        /// remaining element is at index i.
        /// </summary>
        private void BubbleSort(System.Collections.IList list, int low, int high)
        {
            //Bubblesort 
            for (int i = high; i > low; i--)
            {
                for (int j = low; j < i; j++)
                {
                    if (Comparer.Compare(list[j], list[j + 1]) > 0)
                    {
                        Swapper.Swap(list, j, j + 1);
                    }
                }
            }
        }

        // A recursive Quicksort method 
        //It sorts A from position fromPos to position toPos. 
        //Small ranges are handed over to the bubblesort. 
        private void QuickSort(System.Collections.IList list, int fromPos, int toPos)
        {
            int i = fromPos;
            int j = toPos;
            // j - i <= 16 means up to 17 elements, for example indexes 0..16.
            if (j - i <= 16)
            {
                BubbleSort(list, i, j);
                return;
            }
            // Taking the middle element avoids the worst case of a first-element pivot on already
            // sorted input.
            object ev = list[(i + j) / 2];
            // ev = the value from the centre of A 

            list[(i + j) / 2] = list[j];
            list[j] = ev;

            // put ev at the end of A 

            while (i < j)
            {
                // Increase i until we find a value from A that is greater than ev: 
                while (Comparer.Compare(list[i], ev) <= 0 & i < j) i++;

                // Decrease j until we find a value from A that is smaller than ev: 
                while (Comparer.Compare(ev, list[j]) <= 0 & i < j) j--;

                if (i < j)
                    Swapper.Swap(list, i, j);
            }
            // The scans only move while i < j, so they finish with i equal to j. That slot is ev's
            // final position, and both recursive calls exclude it.
            Swapper.Set(list, toPos, j);
            Swapper.Set(list, j, ev);

            // The value ev has found its final position, namely j. 
            // The parts to the left and to the right of it still have to be sorted. 

            //Sort from the left pointer to the old position (witch is now j): 
            QuickSort(list, fromPos, i - 1);
            //Sort from j to the right pointer: 
            QuickSort(list, j + 1, toPos);
        } 
    } 
}
