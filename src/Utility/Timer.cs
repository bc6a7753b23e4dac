/*
 * Accumulates progress toward goal. ResetGoal subtracts whole goals so any overflow carries over;
 * for example, goal 1 with progress 2.5 gives GetFinishedTimes 2, and ResetGoal(2) leaves 0.5.
 */
namespace PriraVio.Utility
{
	public class Timer
	{
		public float progress;
		public float goal;
		public bool Finished { get { return progress >= goal; } }

		public Timer(float goal = 1.0f)
		{
			this.goal = goal;
		}
		public void Tick(float amount)
		{
			progress += amount;
		}
		public void ResetGoal()
		{
			progress -= goal;
		}
		public void ResetGoal(int times)
		{
			progress -= goal * times;
		}
		public int GetFinishedTimes()
		{
			return (int)(progress / goal);
		}
		public void Reset()
		{
			progress = 0;
		}
	}
}
