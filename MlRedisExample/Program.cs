/*
 * Polls a two-level cache for a timestamp once a second: a local MemoryCache first, then Redis,
 * and only when both miss it makes the current time and stores it in both.
 */
using System;
using System.Runtime.Caching;
using StackExchange.Redis;

namespace MlRedisExample
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var localCache = new MemoryCache("local");
            string connStr = "rediscache.example,ssl=true,password=<redis-password>";
            // A first command-line argument replaces the built-in connection string.
            if (args.Length > 0) connStr = args[0];

            var redisConnection = ConnectionMultiplexer.Connect(connStr);
            var db = redisConnection.GetDatabase();

            var cacheKey = "time";

            while (true)
            {
                var time = (string) localCache[cacheKey];
                if (time != null)
                {
                    Console.WriteLine("local -> {0}", time);
                }
                else
                {
                    if (time == null)
                    {
                        // A Redis hit is not copied into the local cache, so it is reread from
                        // Redis each second.
                        time = (string) db.StringGet(cacheKey);
                        if (time != null) Console.WriteLine("redis -> {0}", time);
                    }
                }

                if (time == null)
                {
                    time = DateTime.Now.ToString();

                    Console.WriteLine("new -> {0}", time);

                    // With 5-second local and 8-second Redis lifetimes, a value made at 0 s is
                    // read locally until about 5 s, then from Redis until about 8 s.
                    db.StringSet(cacheKey, time, TimeSpan.FromSeconds(8));
                    localCache.Add(cacheKey, time, new CacheItemPolicy
                    {
                        AbsoluteExpiration = DateTime.Now.AddSeconds(5)
                    });
                }

                System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
