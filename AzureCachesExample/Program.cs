using System;
using System.Linq;
using Microsoft.ApplicationServer.Caching;
using System.Threading;

namespace AzureCachesExample
{
    class Program
    {
        static void Main(string[] args)
        {
            DataCache cache = new DataCache();
            string timeKey = "time";

            //Constantly loop and get the data from the cache
            while (true)
            {
                // A missing or expired entry reads back as null; the nullable cast turns that into
                // no value instead of throwing.
                var time = (DateTime?)cache[timeKey];
                if (!time.HasValue)
                {
                    time = DateTime.Now;
                    //Cache the time for five seconds
                    cache.Add(timeKey, time, TimeSpan.FromSeconds(5));
                }
                // Output repeats the cached time until the entry expires.
                Console.WriteLine(" {0}", time);
                Thread.Sleep(1000);
            }
        }
    }
}
