/*
 * Four threads sleep one to four seconds, then meet at a four-participant barrier; when the last
 * arrives, the barrier's callback prints once and all four continue. Main only waits for input.
 */
using System;
using System.Threading;

namespace ConsoleApplication14
{
    class Program
    {
        /// <summary>
        /// The count 4 must equal the threads calling SignalAndWait; with fewer, all would block
        /// forever.
        /// </summary>
        static readonly Barrier completationBarrier = new Barrier(4, OnBarrierReached);

        static void Main(string[] args)
        {
            new Thread(DoSomethingAndSignalBarrier).Start(1000);
            new Thread(DoSomethingAndSignalBarrier).Start(2000);
            new Thread(DoSomethingAndSignalBarrier).Start(3000);
            new Thread(DoSomethingAndSignalBarrier).Start(4000);
            Console.ReadLine();
        }

        private static void DoSomethingAndSignalBarrier(object obj)
        {
            Thread.Sleep((int)obj);
            Console.WriteLine($"{DateTime.Now:T} Waiting barrier...");
            // Blocks until all four signal, about four seconds after start, so the first thread
            // waits roughly three.
            completationBarrier.SignalAndWait();
            Console.WriteLine($"{DateTime.Now:T} Completed");
        }

        private static void OnBarrierReached(Barrier obj)
        {
            // Runs once, on the last arriving thread, before the others are released.
            Console.WriteLine($"Barrier reached successfully!");
        }
    }
}
