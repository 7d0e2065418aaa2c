/*
 * Starts a worker thread that acquires and releases one shared lock object twice, first with a
 * lock statement, then with explicit Monitor calls, while the main thread waits for input.
 */
using System;
using System.Threading;

namespace ConsoleApplication9
{
    class Program
    {
        static readonly object flag = new object();
        static void Main(string[] args)
        {
            new Thread(MultiThreadWork).Start();
            Console.ReadLine();
        }

        static void MultiThreadWork()
        {
            // Uses the same monitor as the explicit Enter and Exit pair below.
            lock (flag)
            {
            }
            try
            {
                Monitor.Enter(flag);
            }
            finally
            {
                Monitor.Exit(flag);
            }
        }

    }
}
