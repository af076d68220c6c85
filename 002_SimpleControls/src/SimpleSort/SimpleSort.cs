using System;
using System.Collections;

namespace SimpleControls.SimpleSort
{
	public interface SortAlg {
		void Sort(System.Collections.IList list);
	}

	public interface ISwap {
		/// <summary>
		/// Swap the values at two given points
		/// list[j] set to list[i] and vica versa
		/// </summary>
		/// <param name="list">Should be either an ArrayList or a generic List</param>
		/// <param name="i">position of first items</param>
		/// <param name="j">position of second items</param>
		void Swap(System.Collections.IList list, int i, int j);

		/// <summary>
		/// Set a new value index position that has been assigned to a temporary object
		/// list[j] set to temp
		/// </summary>
		/// <param name="list">Should be either an ArrayList or a generic List</param>
		/// <param name="j">position of item to set</param>
		/// <param name="temp">The object that the position i points to is set to this</param>
		void Set(System.Collections.IList list, int j, object temp);

		/// <summary>
		/// Copy the value at position i to position j
		/// list[j] set to list[i]
		/// </summary>
		void Set(System.Collections.IList list, int j, int i);
		

		object Max(System.Collections.IList list);
	}

	/// <summary>
	/// Uses 1-based heap indices k, mapped to list positions k-1. The children of k are 2k and
	/// 2k+1.
	/// </summary>
	public class HeapSort : SwapSorter {

		public HeapSort() : base() { }

		public HeapSort(System.Collections.IComparer comparer, ISwap swapper) : base(comparer, swapper) { }
        
        public override void Sort(IList list)
        {
        	
			int hi = list.Count;
			if (hi == 0)
				return;
			// Builds the heap from the last parent down; for 6 items that means k = 3, 2, 1.
			for (int k = hi / 2; k > 0; k--)
			{
				DownHeap(list, k, hi);
			}
			do 
			{
				// Moves the current maximum to the end and shrinks the heap. A single item swaps
				// with itself, and an empty list has already returned.
				Swapper.Swap(list, 0, hi - 1);
				hi = hi - 1;
				DownHeap(list, 1, hi);
			} while(hi > 1);
        }
        
		private void DownHeap(System.Collections.IList list, int k, int n) 
		{
		    int j;
		    bool sifting = true;
			// Positions above n/2 have no children, so sifting stops there.
			while (k <= n / 2 && sifting) 
			{
				j = k + k;
				if (j < n && (Comparer.Compare(list[j - 1], list[j]) < 0))
						j++; 
				if (Comparer.Compare(list[k - 1], list[j - 1]) >= 0)
						sifting = false;
				else 
				{
					Swapper.Swap(list, k - 1, j - 1);
					k = j;
				}
			}
	    }

	}

	public class DoubleStorageMergeSort : SwapSorter {

		public DoubleStorageMergeSort() : base() { }

		public DoubleStorageMergeSort(System.Collections.IComparer comparer, ISwap swapper) : base(comparer, swapper) { }

		#region SortAlg Members

        /// <summary>
        /// One scratch array serves all recursion levels because each merge touches only
        /// fromPos..toPos. An empty list gives toPos = -1 and does nothing.
        /// </summary>
        public override void Sort(IList list)
		{
		    object[] scratch = new object[list.Count];
			Sort(list, 0, list.Count - 1, scratch);
	    }

		#endregion

        private void Sort(System.Collections.IList list, int fromPos, int toPos, object[] scratch)
        {
			int middle = 0;
		    if (fromPos < toPos) 
		    {
				middle = (fromPos + toPos) / 2;
				Sort(list, fromPos, middle, scratch);
				Sort(list, middle + 1, toPos, scratch);
				int i, j;
				i = fromPos;
				j = middle + 1;
			 
				for (int k = fromPos; k <= toPos; k++)
				{
				    if (i <= middle)
				    {
						if (j > toPos)
					    {
							scratch[k] = list[i];
							i++;
					    }
					    else if(Comparer.Compare(list[i], list[j])<0)
					    {
							scratch[k] = list[i];
							i++;
					    }
					    else
					    {
							scratch[k] = list[j];
							j++;
					    }
				    }
				    else
				    {
						scratch[k] = list[j];
						j++;
				    }
				}
			 
				// Writes go back through Swapper.Set, so a custom ISwap sees every store.
				for (int k = fromPos; k <= toPos; k++)
				{
					Swapper.Set(list, k, scratch[k]);
				}
	    	}
	    }

	}

	public class ShearSorter : SwapSorter {
		int rows;
		int cols;
		int log;

		public ShearSorter() : base() { }

		public ShearSorter(System.Collections.IComparer comparer, ISwap swapper) : base(comparer, swapper) { }
        
        /// <summary>
        /// Shear sort on a row-major rows x cols grid, where rows is the largest divisor of Count
        /// not above its square root. For 12 items: rows 3, cols 4, log 2. A prime count gives one
        /// row.
        /// </summary>
        public override void Sort(IList list)
        {
        	int k = 1;
        	int numRows = 1;
        	int i;
			// This loops through to set the values of rows and cols. It sets it up 
			// so that these numbers are relatively square.
			for (i = 1; i*i <= list.Count; i++) 
			{
				if (list.Count % i == 0)
					numRows = i;
			}
			rows = numRows;
			cols = list.Count / numRows;
			log = 0;
			while (k <= rows) 
			{
				k *= 2;
				log++;
			}

			// Initiate an array of 1xrows to keep track of the starting points of the rows.
			int[] rowStart = new int[rows];

			for (int j = 0; j < rows; j++) 
			{
				rowStart[j] = j * cols;
            }
			// Each pass sorts the rows first, then the columns.
			for (int l = 0; l < log; l++) 
			{
				// (cols+1)/2 rounds of odd-even transposition, each made of one even and one odd
				// phase.
				for (int m = 0; m < (cols + 1)/2; m++) 
				{
					for (i = 0; i < rows; i++) 
					{
						// During the passes, even rows sort ascending and odd rows descending,
						// giving snake order. The final loop sorts every row ascending.
						SortPart1(list, i * cols, (i + 1) * cols, 1, i % 2 == 0);
					}
					for (i = 0; i < rows; i++) 
					{
						SortPart2(list, i * cols, (i + 1) * cols, 1, i % 2 == 0);
					}
				}
				for (i = 0; i < rows/2; i++) 
				{
					for (int j = 0; j < cols; j++) 
					{
						// Columns are walked with stride cols, and rows * cols + j is the
						// exclusive end.
						SortPart1(list, j, rows * cols + j, cols, true);
					}
					for (int j = 0; j < cols; j++) 
					{
						SortPart2(list, j, rows * cols + j, cols, true);
					}
				}
			}
			for (i = 0; i < (cols + 1)/2; i++) 
			{
				for (int j = 0; j < rows; j++) 
				{
					SortPart1(list, j * cols, (j + 1) * cols, 1, true);
				}
				for (int j = 0; j < rows; j++) 
				{
					SortPart2(list, j * cols, (j + 1) * cols, 1, true);
				}
			}
			for (i = 0; i < rows; i++) 
			{
				rowStart[i] = -1;
			}
	    }

		/// <summary>
		/// This method goes through the first set of the row (for the columns) or column (for the rows.)
		/// </summary>
		/// <param name="list">The input data</param>
		internal void SortPart1(System.Collections.IList list, int Lo, int Hi, int Nx, bool Up) {
			  int ci = Lo;
			  while (ci + Nx < Hi) 
			  {
				  int c;
				  c = Comparer.Compare(list[ci], list[ci + Nx]);
				  if ((Up && (c > 0)) || (!Up && (c < 0))) 
				  {
					  Swapper.Swap(list, ci, ci + Nx);
				  }
				  ci += 2 * Nx;
			  }
			}

		/// <summary>
		/// This method scans the second set of the row (for the columns) or columns (for the rows.)
		/// It starts <b>after</b> the first set.
		/// </summary>
		/// <param name="list">The input data.</param>
		internal void SortPart2(System.Collections.IList list, int Lo, int Hi, int Nx, bool Up) {
			  int ci = Lo + Nx;
			  while (ci + Nx < Hi) 
			  {
				  int c;
				  c = Comparer.Compare(list[ci], list[ci + Nx]);
				  if ((Up && (c > 0)) || (!Up && (c < 0))) 
				  {
					  Swapper.Swap(list, ci, ci + Nx);
				  }
				  ci += 2 * Nx;
			  }
			}
	}
}
