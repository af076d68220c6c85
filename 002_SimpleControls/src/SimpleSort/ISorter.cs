/*
 * Contract for sorting a non-generic list in place.
 */
using System.Collections.Generic;
using System.Collections;

namespace SimpleControls.SimpleSort
{
    public interface ISorter
    {
        void Sort(IList list);
    }
}
