/*
 * Sorts array ranges in place by recursive Hoare-style partitioning around the middle element, in
 * three forms. The first uses a caller-given smaller comparison. The second does the same but
 * mirrors every swap into a parallel complimentary array, so paired entries stay aligned. The
 * third compares IWeightSort items by Weight. Unlike InsertionSort, end is inclusive here.
 */
namespace PriraVio.Utility
{
	public static class QuickSort
	{
		public static void Sort<T>(T[] items, int start, int end, System.Func<T,T,bool> smaller)
		{
			if(start < end)
			{
				// Partition returns j such that no item in [start, j] comes after the pivot and no
				// item in [j+1, end] comes before it. j lies below end, so both halves are smaller
				// than the range and the recursion ends.
				int pi = Partition(items, start, end, smaller);
				Sort(items, start, pi, smaller);
				Sort(items, pi + 1, end, smaller);
			}
		}

		public static int Partition<T>(T[] items, int start, int end, System.Func<T,T,bool> smaller)
		{
			// Example: [3,1,2] with start 0 and end 2 picks pivot 1, swaps to [1,3,2] and returns
			// 0, so the recursion covers [0,0] and [1,2].
			var pivot = items[start + ((end - start) / 2)];
			start = start - 1;
			end = end + 1;
			while (true) 
			{
				start++;
				while (smaller(items[start], pivot)) start ++;
				end--;
				while (end >= 0 && smaller(pivot, items[end])) end --;
				if (start >= end) return end;
				var temp = items[start];
				items[start] = items[end];
				items[end] = temp;
			}
		}

		public static void Sort<T,R>(T[] items, R[] complimentary, int start, int end, System.Func<T,T,bool> smaller)
		{
			if(start < end)
			{
				int pi = Partition<T,R>(items, complimentary, start, end, smaller);
				Sort(items, complimentary, start, pi, smaller);
				Sort(items, complimentary, pi + 1, end, smaller);
			}
		}

		public static int Partition<T,R>(T[] items, R[] complimentary, int start, int end, System.Func<T,T,bool> smaller)
		{
			var pivot = items[start + ((end - start) / 2)];
			start = start - 1;
			end = end + 1;
			while (true) 
			{
				start++;
				while (smaller(items[start], pivot)) start ++;
				end--;
				while (smaller(pivot, items[end])) end --;
				if (start >= end) return end;
				var temp = items[start];
				items[start] = items[end];
				items[end] = temp;
				var temp2 = complimentary[start];
				complimentary[start] = complimentary[end];
				complimentary[end] = temp2;
			}
		}

		
		public static void Sort(IWeightSort[] array, int start, int end)
		{
			if(start < end)
			{
				int pi = Partition(array, start, end);
				Sort(array, start, pi);
				Sort(array, pi + 1, end);
			}
		}

		public static int Partition(IWeightSort[] array, int start, int end)
		{
			var pivot = array[start + ((end - start) / 2)];
			start--;
			end++;
			while (true) 
			{
				start ++;
				while (array[start].Weight < pivot.Weight) start ++;
				do
				{
					end--;
				}
				while(array[end].Weight > pivot.Weight);
				if (start >= end) return end;
				var temp = array[start];
				array[start] = array[end];
				array[end] = temp;
			}
		}
	}
}
