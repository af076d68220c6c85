using System.Collections.Generic;
using System.Collections;

namespace SimpleControls.SimpleSort
{
    public class OddEvenTransportSorter : SwapSorter
    {
        public OddEvenTransportSorter()
            : base()
        { }
        public OddEvenTransportSorter(IComparer comparer, ISwap swapper)
            : base(comparer, swapper)
        { }
        /// <summary>
        /// Each pass compares even pairs (0,1),(2,3)… and then odd pairs (1,2),(3,4)…. A list of 5
        /// gets 3 passes, and lists of 0 or 1 item get none.
        /// </summary>
        public override void Sort(IList list)
        {
            for (int pass = 0; pass < (list.Count + 1) / 2; pass++)
            {
                for (int i = 0; i + 1 < list.Count; i += 2)
                {
                    if (Comparer.Compare(list[i], list[i + 1]) > 0)
                    {
                        Swapper.Swap(list, i, i + 1);
                    }
                }
                for (int i = 1; i + 1 < list.Count; i += 2)
                {
                    if (Comparer.Compare(list[i], list[i + 1]) > 0)
                    {
                        Swapper.Swap(list, i, i + 1);
                    }
                }
            }
        }
    }
}
