/*
 * Runs a one-shot action under a monitor lock taken on its own ActionReference, so threads can
 * race to run it while others poll or wait for it. LockInt is a lock-guarded, non-negative counter
 * that also hands out consecutive index chunks to worker threads.
 */
using System.Threading;

namespace PriraVio.Threading
{
	public class ActionReference
	{
		private System.Action? action;
		public bool In_progress
		{
			get
			{
				// Monitor is reentrant, so only threads other than the one running the action see
				// true.
				if (!Monitor.TryEnter(this))
					return true;
				Monitor.Exit(this);
				return false;
			}
		}
		public bool Finished { get { return action == null; } }
		#region // public
		public ActionReference(System.Action action)
		{
			this.action = action;
		}
		public void Invoke()
		{
			if(Monitor.TryEnter(this))
			{
				try
				{
					action?.Invoke();
				}
				finally
				{
					action = null;
					Monitor.Exit(this);
				}
			}
		}
		public void Complete(System.Action wait_action)
		{
			Invoke();
			// Polls in 10 ms slices and calls wait_action between tries, until whichever thread is
			// running the action releases the lock.
			while (!Monitor.TryEnter(this, 10))
				wait_action?.Invoke();
			Monitor.Exit(this);
		}
		#endregion
	}
	public class LockInt
	{
		private int value = 0;
		public int total = 0;
		public int threads_count = 0;
		public int Value { get { return value; } }
		#region // public
		public int Increment(int amount)
		{
			lock (this)
			{
				int v = value;
				value += amount;
				value = value > 0 ? value : 0;
				return v;
			}
		}
		public LoopRange GetLoopRange()
		{
			LoopRange range = new LoopRange();
			if (value >= total)
			{
				range.start = range.end = total;
			}
			else
			{
				// Example: total 10 and threads_count 4 give step 2, so successive calls yield
				// [0,2), [2,4) and so on. The end is exclusive and capped at total.
				int start, step = System.Math.Max(total / threads_count, 1);
				lock (this)
				{
					start = value;
					value += step;
					step = value;
				}
				range.start = start;
				range.end = System.Math.Min(step, total);
			}
			return range;
		}
		public int Change(int value)
		{
			value = value > 0 ? value : 0;
			lock (this)
			{
				int v = this.value;
				this.value = value;
				return v;
			}
		}
		public void FastChange(int value)
		{
			value = value > 0 ? value : 0;
			lock (this)
			{
				this.value = value;
			}
		}
		#endregion
	}
}
