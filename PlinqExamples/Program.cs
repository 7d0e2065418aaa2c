/*
 * Filters 1 to 10000 in parallel through two slow predicates, logging each check, then waits for a
 * key press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PlinqExamples
{
    class Program
    {
        static void Main(string[] args)
        {
            IEnumerable<int> numbers = Enumerable.Range(1, 10000);
            // Raising the pool minimum lets many sleeping workers start without the pool's gradual
            // thread injection.
            ThreadPool.SetMinThreads(1000, 1000);

            // Step 2 runs only on values passing step 1; 6 passes both, 4 fails step 2.
            var evenNumbers = numbers.AsParallel()
                                                .Where(x => CheckIfAllowed1(x)).Where(x => CheckIfAllowed2(x))
                                                .ToArray();
            Console.ReadLine();
        }

        private static bool CheckIfAllowed2(int x)
        {
            Console.WriteLine("Step 2 -> Checking {0}", x);
            Thread.Sleep(1000);
            return x % 3 == 0;
        }

        private static bool CheckIfAllowed1(int x)
        {
            Console.WriteLine("Step 1 -> Checking {0}", x);
            Thread.Sleep(2000);
            return x % 2 == 0;
        }
    }
}
