/*
 * Typed wrapper over CollectionBase that stores ListBarGroup items. Each member casts to
 * ListBarGroup or forwards to the base List, so order and indexes follow that inner list.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Collections;

namespace SimpleControls.Web
{
    public class ListBarGroupCollection : CollectionBase
    {
        public ListBarGroup this[int index] { get { return ((ListBarGroup)List[index]); } }

        /// <summary>
        /// Returns the zero-based index where the group was placed.
        /// </summary>
        public int Add(ListBarGroup value) { return (List.Add(value)); }

        public int IndexOf(ListBarGroup value) { return (List.IndexOf(value)); }        

        public void Remove(ListBarGroup value) { List.Remove(value); }

        public void Insert(int index, ListBarGroup value) { List.Insert(index, value); }        

        public bool Contains(ListBarGroup value) { return List.Contains(value); }
    }
}
