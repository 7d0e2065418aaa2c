/*
 * Ten threads each atomically add one to a shared counter, which ends at twenty, and print its
 * value.
 */
using System;
using System.Threading;

namespace ConsoleApplication8
{
    class Program
    {
        public static int value = 10;

        static void Main(string[] args)
        {
            for (int i = 0; i < 10; i++)
                new Thread(IncrementVolatileValue).Start();

            Console.ReadLine();
        }

        static void IncrementVolatileValue(object state)
        {
            Interlocked.Increment(ref value);
            // The value is read again here, so another thread may already have incremented it.
            Console.WriteLine("Interlocked increment: {0}", value);
        }
    }
}
