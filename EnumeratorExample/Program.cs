/*
 * Lazily yields 10,000 random integers, each after a 50–199 ms pause, filters multiples of 12 in
 * parallel and prints them as they arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace EnumeratorExample
{
    class Program
    {
        static readonly Random random = new Random();

        static void Main(string[] args)
        {
            IEnumerable<int> hugeDataset = RetrieveHugeDataset();

            // ForAll prints from worker threads, so output order can differ from generation order.
            hugeDataset
                .AsParallel()
                .Where(x => x % 12 == 0)
                .ForAll(item => Console.WriteLine("-> {0}", item));

            Console.ReadLine();
        }

        static IEnumerable<int> RetrieveHugeDataset()
        {
            int numberOfItems;
            for (numberOfItems = 0; numberOfItems < 10000; numberOfItems++)
            {
                Thread.Sleep(random.Next(50, 200));

                // The upper bound is exclusive, so values range from 10 to 99999.
                yield return random.Next(10, 100000);
            }
        }
    }
}
