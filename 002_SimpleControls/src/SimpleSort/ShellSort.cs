using System.Collections;

namespace SimpleControls.SimpleSort
{
  /// <summary>
  /// Implements a generic shell sort.
  /// </summary>
  public class ShellSort: SwapSorter
  {
    public ShellSort(){}
    public ShellSort(IComparer comparer, ISwap swapper):base(comparer, swapper){}
    
    /// <summary>
    /// Implements an in-place sorting algorithm.
    /// </summary>
    /// <param name="list">The collection to sort.</param>
    public override void Sort(IList list)
    {
      int incr, j, k;

      // Picks the largest gap in 1, 4, 13, 40, ... (h = 3h + 1) with 3h + 1 <= Count. For example,
      // 20 elements give gaps 13, 4, 1.
      for(incr = 1; incr*3 + 1 <= list.Count; incr = 3*incr+1);

      // The last pass, with a gap of 1, is a plain insertion sort, so the list ends fully ordered.
      for( ; incr > 0; incr /= 3)
      {
        for( j = incr - 1; j < list.Count; ++j )
        {
          // Held aside because Set(list, k, k - incr) overwrites this slot while shifting.
          object temp = list[ j ];
          for(k = j; k >= incr && Comparer.Compare(list[k-incr], temp) > 0; k -= incr)
            Swapper.Set(list, k, k-incr);
          Swapper.Set(list, k, temp);
        }
      }
    }
  }
}
