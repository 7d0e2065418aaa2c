/*
 * Streams the numbers 0 to 9 from a lazy iterator into Parallel.ForEach with at most two
 * concurrent workers, so "Yielding" and "Processing" lines interleave as items are pulled, then
 * waits for Enter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace YieldParallelism
{
    class Program
    {
        static void Main(string[] args)
        {
            // No iteration happens here; the iterator body runs only as Parallel.ForEach requests
            // items.
            var result = GetEnumerableData();

            var options = new ParallelOptions();
            // With two bodies sleeping at once, the ten items take roughly ten seconds.
            options.MaxDegreeOfParallelism = 2;
            
            Parallel.ForEach(result, options, (i) =>
                                        {
                                            Console.WriteLine("Processing {0}...", i);
                                            Thread.Sleep(2000);
                                        });

            Console.WriteLine("END");
            Console.ReadLine();
        }

        static IEnumerable<int> GetEnumerableData()
        {
            for (int i = 0; i < 10; i++)
            {
                Console.WriteLine("Yielding {0}...", i);

                yield return i;
            }
        }
    }
}
