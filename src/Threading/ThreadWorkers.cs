/*
 * Runs queued actions on a fixed set of background threads that all consume one blocking queue.
 * Loop queues the same range-taking run once per worker, also runs it on the calling thread, then
 * completes each reference.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace PriraVio.Threading
{
	public class ThreadWorkers : System.IDisposable
	{
		private BlockingCollection<ActionReference> queue;
		private int threads_count;
		#region // public
		public ThreadWorkers(int threads_count)
		{
			queue = new BlockingCollection<ActionReference>();
			this.threads_count = threads_count;
			for (int i = 0; i < threads_count; i++)
				new Thread(Work) { IsBackground = true }.Start();
		}
		public ActionReference Add(System.Action action)
		{
			ActionReference reference = new ActionReference(action);
			queue.Add(reference);
			return reference;
		}
		/// <summary>Runs action on ranges covering 0..total, on the workers and this thread; returns when all ran</summary>
		public void Loop(int total, System.Action<LoopRange> action)
		{
			LockInt counter = new LockInt();
			counter.total = total;
			// One more than the workers, because run() is also called on the calling thread.
			counter.threads_count = threads_count + 1;
			System.Action run = () =>
			{
				for (LoopRange range = counter.GetLoopRange(); range.start < range.end; range = counter.GetLoopRange())
					action(range);
			};
			ActionReference[] references = new ActionReference[threads_count];
			for (int i = 0; i < references.Length; i++)
				references[i] = Add(run);
			run();
			for (int i = 0; i < references.Length; i++)
				references[i].Complete(null);
		}
		public void Dispose()
		{
			// Ends GetConsumingEnumerable once the queue drains, so each Work loop returns and its
			// thread exits.
			queue.CompleteAdding();
		}
		#endregion
		private void Work()
		{
			foreach (ActionReference reference in queue.GetConsumingEnumerable())
				reference.Invoke();
		}
	}
}
