/*
 * A disposable timer wrapper: Dispose calls Stop, and OnTimer forwards each tick to the elapsed
 * handler with empty event args, but only if a handler is set.
 */
using System;
using System.Threading;

namespace A
{
	internal class IntervalTimer : IDisposable
	{
		private TimerCallback callback;

		private EventHandler elapsed;

		internal DateTime StartTime;

		private Timer timer;

		internal IntervalTimer(uint dueTime, uint period, EventHandler elapsed)
		{
		}

		private void OnTimer(object state)
		{
			if (this.elapsed != null)
			{
				this.elapsed(this, EventArgs.Empty);
			}
		}

		void IDisposable.Dispose()
		{
			this.Stop();
		}

		internal void Stop()
		{
		}
	}
}
