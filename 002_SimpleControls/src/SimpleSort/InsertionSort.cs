using System.Collections;

namespace SimpleControls.SimpleSort
{
  /// <summary>
  /// InsertionSort implements ISorter by using the standard insertion sort algorithm.
  /// </summary>
  public class InsertionSort: SwapSorter
  {
    public InsertionSort(){}
    public InsertionSort(IComparer comparer, ISwap swapper):base(comparer, swapper){}

    
    /// <summary>
    /// Performs an insertion sort on a collection using the given comparer to compare
    /// two objects. Insertion sorts work by selecting elements in order and swapping
    /// them into order.
    /// </summary>
    /// <param name="list">The collection to sort</param>
    public override void Sort(IList list)
    {
      for (int i = 1; i < list.Count; i++)
    	{
        // Held aside because its slot is overwritten while larger elements shift right.
        object current = list[i];
        int j = i;

        // A strict comparison stops at equal elements, keeping their original order.
        while(j > 0 && Comparer.Compare(list[j-1], current) > 0)
        {
          Swapper.Set(list, j, list[j-1]);
          j--;
    		}
        Swapper.Set(list, j, current);
    	}
    }
  }
}
