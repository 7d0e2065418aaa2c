/*
 * Starts ten threads that each increment four counters (a shared field, a thread-static field, a
 * ThreadLocal and an Interlocked-updated field) and print them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ConsoleApplication7
{
    class Program
    {
        public static int simpleValue = 10;

        /// <summary>
        /// The initializer runs only once, on the thread that initializes the type, so each worker
        /// thread starts at 0 and prints 1.
        /// </summary>
        [ThreadStatic]
        public static int staticValue = 10;

        static void Main(string[] args)
        {
            for (int i = 0; i < 10; i++)
                new Thread(IncrementVolatileValue).Start();

            Console.ReadLine();
        }

        /// <summary>
        /// The factory runs once per thread on first access, so each worker prints 11.
        /// </summary>
        public static ThreadLocal<int> threadLocalizedValue = new ThreadLocal<int>(() => 10);

        public static int interlockedValue = 10;

        private static void IncrementVolatileValue(object state)
        {
            staticValue++;
            // This increment is not atomic, so concurrent threads can lose updates.
            simpleValue++;
            threadLocalizedValue.Value++;
            // This is an atomic increment, so after all ten threads finish the value is 20.
            Interlocked.Increment(ref interlockedValue);

            Console.WriteLine("Simple: {0}\tLocalized: {1}\tStatic: {2}\tInterlocked: {3}", simpleValue, threadLocalizedValue.Value, staticValue, interlockedValue);
        }
    }
}
