/*
 * Checks that ThreadWorkers runs an added action off the calling thread, that Loop hands out
 * ranges covering each index once, and that ActionReference's Finished and In_progress hold across
 * threads.
 */
using PriraVio.Threading;
using System;
using System.Threading;
using Xunit;

namespace PriraVio.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public void WorkersRunAnAddedActionOnceOnTheirThread()
        {
            using ThreadWorkers workers = new ThreadWorkers(2);
            int runs = 0, thread = Environment.CurrentManagedThreadId;
            ActionReference reference = workers.Add(() =>
            {
                runs++;
                thread = Environment.CurrentManagedThreadId;
            });
            for (int i = 0; i < 500 && !reference.Finished; i++)
                Thread.Sleep(10);
            // Complete and a second Invoke after the worker ran leave runs at 1, so the action is
            // not repeated.
            reference.Complete(null);
            reference.Invoke();
            Assert.Equal(1, runs);
            Assert.NotEqual(Environment.CurrentManagedThreadId, thread);
        }

        [Fact]
        public void LoopCoversEveryIndexOnce()
        {
            using ThreadWorkers workers = new ThreadWorkers(2);
            int[] hits = new int[1000];
            workers.Loop(hits.Length, range =>
            {
                for (int i = range.start; i < range.end; i++)
                    Interlocked.Increment(ref hits[i]);
            });
            Assert.All(hits, hit => Assert.Equal(1, hit));
        }

        [Fact]
        public void InProgressLeavesTheLockForAnotherThread()
        {
            bool ran = false;
            ActionReference reference = new ActionReference(() => ran = true);
            Assert.False(reference.In_progress);
            // Invoked on another thread, Finished still reads true after the join.
            Thread other = new Thread(reference.Invoke);
            other.Start();
            other.Join();
            Assert.True(ran && reference.Finished);

            using ManualResetEventSlim started = new ManualResetEventSlim(), release = new ManualResetEventSlim();
            ActionReference running = new ActionReference(() =>
            {
                started.Set();
                // Blocks until release, so In_progress can be seen true while it runs; each wait
                // is capped at 5000 ms.
                release.Wait(5000);
            });
            new Thread(running.Invoke).Start();
            started.Wait(5000);
            Assert.True(running.In_progress);
            release.Set();
            // Once released, Complete returns with the run over: In_progress false and Finished
            // true.
            running.Complete(null);
            Assert.False(running.In_progress);
            Assert.True(running.Finished);
        }
    }
}
