/*
 * Sets the Redis connection string from the first argument, or localhost:6379 when none is given,
 * then calls GetOrDrill twice with the same key parts and lifetime and prints both results.
 */
using System;
using ELNENIX.CacheManager.Redis;

namespace CacheManagerExample
{
    class Program
    {
        static void Main(string[] args)
        {
            CacheManager.RedisConnectionString = args.Length > 0 ? args[0] : "localhost:6379";

            Func<string> driller = () =>
            {
                // This prints on every run of driller, so the output shows how often GetOrDrill
                // ran it.
                Console.WriteLine("Driller runs");
                return DateTime.Now.ToString();
            };
            var first = CacheManager.GetOrDrill(driller, TimeSpan.FromSeconds(30), "example", "time");
            var second = CacheManager.GetOrDrill(driller, TimeSpan.FromSeconds(30), "example", "time");

            Console.WriteLine("First: {0}", first);
            Console.WriteLine("Second: {0}", second);
        }
    }
}
