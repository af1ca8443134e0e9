/*
 * A WaitHandle subclass whose parameterless Release forwards to Release(1); as written, the
 * counted Release returns 0.
 */
using System.Threading;

namespace A
{
	internal class NamedSemaphore : WaitHandle
	{
		internal NamedSemaphore(int initialCount, int maximumCount, string name)
		{
		}

		internal int Release()
		{
			return this.Release(1);
		}

		internal int Release(int releaseCount)
		{
			return 0;
		}
	}
}
