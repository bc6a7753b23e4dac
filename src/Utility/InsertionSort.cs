/*
 * Sorts items[start, end) in place, with end exclusive, swapping elements left while smaller
 * holds; equal elements keep their order.
 */
namespace PriraVio.Utility
{
	public static class InsertionSort
	{
		public static void Sort<T>(T[] items, int start, int end, System.Func<T,T,bool> smaller)
		{
			for (int i = start + 1; i < end; i++)
			{
				for (int j = i; j > start && smaller(items[j], items[j - 1]); j--)
				{
					(items[j], items[j - 1]) = (items[j - 1], items[j]);
				}
			}
		}
	}
}
