using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

/// <summary>
/// Tasks may get hijacked by the threadpool, and because the thread neven gets
/// released, eventually you reach the upper thread limit in the threadpool, and
/// all the rest of the requests will fail.
/// </summary>
namespace ConsoleApplication1
{
    class Program
    {
        static void Main(string[] args)
        {
            int currentMinWorkerThreads, currentMinCompThreads, currentMaxWorkerThreads, currentMaxCompThreads;

            // The maximum is raised first: a minimum above the current maximum (200 under Mono on
            // two cores) is refused.
            ThreadPool.SetMaxThreads(4096, 4096);
            // Raising the minimum lets the pool start up to 256 threads without its usual
            // injection delay, so blocked work items get fresh threads quickly.
            ThreadPool.SetMinThreads(256, 256);

            ThreadPool.GetMinThreads(out  currentMinWorkerThreads, out currentMinCompThreads);
            ThreadPool.GetMaxThreads(out currentMaxWorkerThreads, out currentMaxCompThreads);
            Console.WriteLine("ThreadPool\tMin:{0}\tMax:{1}", currentMinWorkerThreads, currentMaxWorkerThreads);

            var c = 0;
            var data = Enumerable.Range(1, 1000);
            var op = new ParallelOptions();
            // Default options leave parallelism unbounded, so each one-second sleep holds a pool
            // thread and the loop keeps asking for more.
            Parallel.ForEach(data, op, (i) =>
            {
                // Interlocked keeps the counter exact while many threads print at once.
                Console.WriteLine("{0} -> c= {1}", DateTime.Now, Interlocked.Increment(ref c));
                Thread.Sleep(1000);
            });

            Console.ReadLine();
        }
    }
}
