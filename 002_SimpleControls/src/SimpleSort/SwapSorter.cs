/*
 * Base for the sorters: each holds an IComparer that orders elements and an ISwap that writes into
 * the list, and subclasses implement Sort using only these two. The parameterless constructor
 * installs ComparableComparer and DefaultSwap. The other constructor and both properties reject
 * null, so Sort can always call them. ComboSort11 here is a comb sort over the same pair.
 */
using System;
using System.Collections;

namespace SimpleControls.SimpleSort
{
  /// <summary>
  /// Abstract base class for developing sorting algorithms
  /// that use swap operations. 
  /// </summary>
  public abstract class SwapSorter : ISorter, SortAlg
  {
    private IComparer comparer;
    private ISwap swapper;
    public abstract void Sort(IList list);


    public SwapSorter()
    {
      this.comparer = new ComparableComparer();
      this.swapper = new DefaultSwap();
    }
    
    public SwapSorter(IComparer comparer, ISwap swapper)
    {
      if(comparer == null)
      {
        throw new ArgumentNullException("comparer");
      }

      if(swapper == null)
      {
        throw new ArgumentNullException("swapper");
      }
      
      this.comparer = comparer;
      this.swapper = swapper;
    }

    public IComparer Comparer
    {
      get{return comparer;}
      set
      {
        if(value == null)
        {
          throw new ArgumentNullException("comparer");
        }
        comparer = value;
      }
    }

    public ISwap Swapper
    {
      get{return swapper;}
      set
      {
        if(value == null)
        {
          throw new ArgumentNullException("swapper");
        }
        swapper = value;
      }
    }

    /// <summary>
    /// Given a non-empty list of objects, Max returnes the   
    /// object with a maximal value in that list.             
    /// Should be either an ArrayList or a generic List
    /// </summary>
    public virtual object Max(IList list)
    {
      return Max(list, comparer);
    }

    internal static object Max(IList list, IComparer comparer)
    {
      if(list.Count==0)
        throw new ArgumentException();
      // The strictly-greater comparison keeps the first of several equal maximal elements.
      object maxval = list[0];
      for (int j=1; j<list.Count; j++) {
        if(comparer.Compare(list[j], maxval)>0)
          maxval = list[j];
      }
      return maxval;
    }
  }

  public class DefaultSwap : ISwap
  {
    public void Swap(IList array, int left, int right)
    {
      object cleft = array[left];
      array[left] = array[right];
      array[right] = cleft;
    }

    /// <summary>
    /// Copies the element at right into left; right keeps its value, so this shifts an element
    /// rather than swapping two.
    /// </summary>
    public void Set(IList array, int left, int right)
    {
      array[left] = array[right];
    }

    public void Set(IList array, int left, object obj)
    {
      array[left] = obj;
    }

    public object Max(IList array)
    {
      return SwapSorter.Max(array, new ComparableComparer());
    }
  }

  /// <summary>
  /// Implements the 11 combination sort which is an improved combination sort.
  /// </summary>
  public class ComboSort11: SwapSorter
  {
    /// <summary>
    /// Each pass divides the gap by 1.3 and truncates, e.g. 10 → 7 → 5 → 3 → 2 → 1.
    /// </summary>
    private const double c_COMBOSORTSHRINKFACTOR = 1.3;

    public ComboSort11(){}

    public ComboSort11(IComparer comparer, ISwap swapper):base(comparer, swapper)
    {}

    public override void Sort(IList list)
    {
      bool swapped = true;
      int gap = list.Count;
      do
      {
        // A gap of 2 steps straight to 1 instead of computing 2 / 1.3.
        if(gap == 2)
        {
          gap = 1;
        }
        else
        {
          gap = (int)(gap / c_COMBOSORTSHRINKFACTOR);
        }

        switch(gap)
        {
          // A gap of 0 comes from lists of 0 or 1 items, where 1 / 1.3 truncates to 0. Forcing it
          // to 1 gives one pass over an empty range, after which the loop ends.
          case 0:
            gap = 1;
            break;
          // Gaps of 9 or 10 are replaced by 11, so a 14-item list goes 10 → 11 → 8 → 6 → 4 → 3 → 2
          // → 1.
          case 9:
          case 10:
            gap = 11;
            break;
        }

        // The loop ends only after a pass at gap 1 makes no swap, which means every adjacent pair
        // is in order.
        swapped = false;
        int upperBound = list.Count - gap;
        for(int i=0; i<upperBound;i++)
        {
          int j = i + gap;
          if(Comparer.Compare(list[i], list[j])>0)
          {
            Swapper.Swap(list, i, j);
            swapped = true;
          }
        }
      }while(swapped || gap > 1);
    }

  }
}
