/*
 * Runs parallel workers, at most six at a time, that loop forever: each spins for a random time
 * scaled by its index, draws a random id, and under a shared lock stores and prints any id
 * divisible by 23.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace ConcurrencyWorkbanch
{
	class Program
	{
		static object flag = new object();
		static int lastid = 0;
		static Random r = new Random(DateTime.Now.GetHashCode());
		private static Action<int> worker;
		
		static void Main(string[] args)
		{
			Enumerable.Range(1, 1000).AsParallel().WithDegreeOfParallelism(6).ForAll(i =>
			{
				while (true)
				{
					// Random is not safe for threads, so the workers take turns with it.
					int delay, id;
					lock (r) delay = r.Next(100000, 10000000);
					Thread.SpinWait(i * delay);
					lock (r) id = r.Next();
					// Holding the lock through the sleep keeps other workers waiting here for 100
					// ms after each hit.
					lock (flag)
					{
						if (id % 23 == 0)
						{
							lastid = id;
							Console.WriteLine("New id: {0}", lastid);
							Thread.Sleep(100);
						}
					}
				}
			});
		}
	}
}
