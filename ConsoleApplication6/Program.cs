/*
 * Wraps a delegate's Begin/End asynchronous invocation pair into tasks in two ways and prints each
 * result, blocking until it arrives.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ConsoleApplication6
{
    class Program
    {
        static void Main(string[] args)
        {
            // 1
            Func<int> f = OnAnotherThread;
            // FromAsync calls BeginInvoke itself, then completes the task through EndInvoke.
            Task<int> t1 = Task.Factory.FromAsync<int>(f.BeginInvoke, f.EndInvoke, null);
            Console.WriteLine("From async 1: {0}", t1.Result);

            // 2
            IAsyncResult result = f.BeginInvoke(null, null);
            // The call is already running here; the task only tracks the existing result.
            Task<int> t2 = Task.Factory.FromAsync<int>(result, f.EndInvoke);
            Console.WriteLine("From async 2: {0}", t2.Result);

            Console.ReadLine();
        }

        static int OnAnotherThread()
        {
            Thread.Sleep(500);
            return DateTime.Now.Millisecond;
        }
    }
}
