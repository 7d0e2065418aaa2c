/*
 * Runs two tasks that each throw, waits for both, prints every collected exception message, then
 * waits for Enter before exiting.
 */
using System;
using System.Threading.Tasks;

namespace ConsoleApplication12
{
    class Program
    {
        static void Main(string[] args)
        {
            var task1 = Task.Factory.StartNew(() => { throw new ArgumentException("Hi 1"); });
            var task2 = Task.Factory.StartNew(() => { throw new ArgumentException("Hi 2"); });

            try
            {
                // WaitAll lets both tasks finish, then throws one AggregateException holding both
                // faults, so both messages print.
                Task.WaitAll(task1, task2);
            }
            catch (AggregateException ae)
            {
                foreach (var e in ae.InnerExceptions)
                    Console.WriteLine("{0}", e.Message);
            }

            Console.ReadLine();
        }
    }
}
