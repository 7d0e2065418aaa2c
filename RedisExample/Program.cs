/*
 * Connects to Redis and, once a second forever, prints a timestamp cached under one key that
 * expires after five seconds.
 */
using System;
using StackExchange.Redis;

namespace RedisExample
{
    class Program
    {
        static void Main(string[] args)
        {
            string connectionString = "cache.example,ssl=true,password=<REDIS_PASSWORD>";
            // The first command-line argument, if given, replaces the built-in connection string.
            if (args.Length > 0) connectionString = args[0];
            var connection = ConnectionMultiplexer.Connect(connectionString);
            var cache = connection.GetDatabase();
            string key = "time";
            while (true)
            {
                var time = (string)cache.StringGet(key);
                // A missing or expired key reads as null, so a new time is stored about every five
                // seconds and each value prints roughly five times.
                if (time == null)
                {
                    time = DateTime.Now.ToString();
                    cache.StringSet(key, time, TimeSpan.FromSeconds(5));
                }
                Console.WriteLine(" {0}", time);
                System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
