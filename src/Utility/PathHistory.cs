/*
 * Keeps a browser-style list of visited paths with a cursor. Appending the path just behind or
 * just ahead of the cursor only moves the cursor. Any other path drops the entries ahead of the
 * cursor and is added at the end.
 */
namespace PriraVio.Utility
{
	public class PathHistory
	{
		public bool Valid { get { return current >= 0; } }

		private GrowArray<string> history;
		private int current;

		public PathHistory()
		{
			history = new GrowArray<string>();
			current = -1;
		}
		public string GoBack()
		{
			// Returns null at the first entry, and also when the history is empty, where current
			// is -1.
			if (current <= 0)
				return null;
			return history[--current];
		}
		public string GoForward()
		{
			if (current == history.Count - 1)
				return null;
			return history[++current];
		}
		public void Append(string path)
		{
			if (current > 0 && history[current - 1] == path)
			{
				current--;
				return;
			}
			if (current < history.Count - 1 && history[current + 1] == path)
			{
				current++;
				return;
			}
			if (history.Count - 1 != current)
				for (int i = history.Count - 1; i > current; i--)
					history.RemoveAt(i);
			current = history.Count;
			history.Add(path);
		}
	}
}
