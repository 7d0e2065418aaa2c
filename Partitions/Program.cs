/*
 * Runs a slow action over 1000 integers in parallel via the chunk partitioner, printing the task
 * and thread per item.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Partitions
{
    class Program
    {
        static void Main(string[] args)
        {
            // Lets the pool create up to 64 threads without the usual injection delay.
            ThreadPool.SetMinThreads(64, 64);
         
            int[] inputlist = Enumerable.Range(1, 1000).ToArray();
            var partitioner = new MyChunkPartitioner(inputlist);
           
            partitioner.AsParallel().ForAll((item) =>
            {
                Console.WriteLine("Item {0} Task {1} Thread {2}", item, Task.CurrentId, Thread.CurrentThread.ManagedThreadId);
                // The two-second pause per item makes sequential processing within each chunk
                // visible.
                System.Threading.Thread.Sleep(2000);
            });
          
            Console.ReadLine();
        }
    }
}
