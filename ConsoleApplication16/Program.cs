/*
 * Prints the main thread's managed ID, alternating with three tasks that each print the ID of the
 * thread they run on.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;


namespace ConsoleApplication16 {
    class Program {
        static void Main(string[] args)
        {
            Console.WriteLine("Thread {0}", Thread.CurrentThread.ManagedThreadId);
            // The task runs on the thread pool, so its line may appear before or after the main
            // thread's next line.
            Task
                .Factory
                .StartNew(() => {Console.WriteLine("Thread {0}", Thread.CurrentThread.ManagedThreadId);});
            Console.WriteLine("Thread {0}", Thread.CurrentThread.ManagedThreadId);
            Task
                .Factory
                .StartNew(() => {Console.WriteLine("Thread {0}", Thread.CurrentThread.ManagedThreadId);});
            Console.WriteLine("Thread {0}", Thread.CurrentThread.ManagedThreadId);
            Task
                .Factory
                .StartNew(() => {Console.WriteLine("Thread {0}", Thread.CurrentThread.ManagedThreadId);});
            // Waiting keeps the process alive, because pool threads are background threads and
            // would not keep the tasks running to finish printing.
            Console.ReadLine();
        }
    }
}
