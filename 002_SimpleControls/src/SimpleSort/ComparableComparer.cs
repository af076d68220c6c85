/*
 * Adapts IComparable to IComparer by casting x and calling x.CompareTo(y). An x that is not
 * IComparable throws InvalidCastException.
 */
using System.Collections;
using System;

namespace SimpleControls.SimpleSort
{
    public class ComparableComparer : System.Collections.IComparer
    {
        public int Compare(IComparable x, Object y)
        {
            return x.CompareTo(y);
        }
        int System.Collections.IComparer.Compare(object x, object y)
        {
            return Compare((IComparable) x, y);
        }
    }
}
