/*
 * Merge sort without a buffer: each half is sorted recursively and then merged by shifting
 * elements right, trading extra memory for quadratic worst-case moves.
 */
using System.Collections ;

namespace SimpleControls.SimpleSort
{
    public class InPlaceMergeSort : SwapSorter
    {
        public InPlaceMergeSort()
            : base()
        { }

        public InPlaceMergeSort(IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }


        public override void Sort(IList list)
        {
            Sort(list, 0, list.Count - 1);
        }

        private void Sort(IList list, int fromPos, int toPos)
        {
            if (fromPos < toPos)
            {
                int pivotPos = (fromPos + toPos) / 2;

                Sort(list, fromPos, pivotPos);
                Sort(list, pivotPos + 1, toPos);

                // i marks the end of the left run and j the start of the right. For [1,4,2,3]:
                // 1<=2 advances fromPos; 4>2 shifts 4 right and puts 2 at index 1; then 3 is
                // inserted the same way, giving [1,2,3,4].
                int i = pivotPos, j = pivotPos + 1;

                while (fromPos <= i && j <= toPos)
                {
                    if (Comparer.Compare(list[fromPos], list[j]) <= 0)
                    {
                        fromPos++;
                    }
                    else
                    {
                        object midData = list[j];
                        for (int idx = j - 1; idx >= fromPos; idx--)
                        {
                            Swapper.Set(list, idx + 1, list[idx]);
                        }
                        Swapper.Set(list, fromPos, midData);
                        fromPos++;
                        i++;
                        j++;
                    }
                }
            }
        }

    }
}
