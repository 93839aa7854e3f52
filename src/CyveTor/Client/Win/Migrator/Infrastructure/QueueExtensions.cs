/*
 * Lazily dequeues up to count items; each leaves the queue only when the caller enumerates to it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
  public static class QueueExtensions
  {
	public static IEnumerable<T> DequeueRange<T>(this Queue<T> queue, int count)
	{
	  int denqueued = 0;

	  while (queue.Count > 0 && denqueued < count)
	  {
		yield return queue.Dequeue();
		denqueued++;
	  }
	}
  
	public static IEnumerable<T> DequeueRange<T>(this ConcurrentQueue<T> queue, int count)
	{
	  int denqueued = 0;

	  // Checking the count first keeps an extra item from being dequeued and dropped.
	  while (denqueued < count && queue.TryDequeue(out var item))
	  {
		yield return item;
		denqueued++;
	  }
	}
  }
}
