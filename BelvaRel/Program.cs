/*
 * Times four ways of finding each parsed position again: linear scans matching coordinates or
 * string IDs, a dictionary lookup and a MemoryCache lookup. Rows come from a semicolon-separated
 * file whose first line is skipped as a header, read from the first argument's path if given. One
 * Stopwatch is reset between runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
namespace BelvaRel
{
    class Program
    {
        static void Main(string[] args)
        {
            string path = @"C:\Temp\positions_export.csv";
            if (args.Length > 0) path = args[0];

            // Distinct uses anonymous-type value equality, so repeated coordinate pairs collapse
            // to one row, and each row's ID is that pair's hash code as text.
            var rows = File.ReadAllLines(path).Skip(1).Select(row => row.Split(';'))
                .Select(x => new { Latitude = float.Parse(x[0]), Longitude = float.Parse(x[1]) })
                .Distinct()
                .Select(x => new { Latitude = x.Latitude, Longitude = x.Longitude, TempID = x.GetHashCode().ToString() }).ToArray();


            Stopwatch s = new Stopwatch();

            s.Start();
            // Each search starts at the first row, so row k costs k comparisons and the whole pass
            // grows with the square of the row count.
            foreach(var row in rows)
            {
                var temp = rows.FirstOrDefault(x => x.Latitude == row.Latitude && x.Longitude == row.Longitude);
            }
            s.Stop();
            Console.WriteLine("By lat/lon {0:N0}ms", s.ElapsedMilliseconds);

            s.Reset();
            s.Start();
            foreach (var row in rows)
            {
                var temp = rows.FirstOrDefault(x => x.TempID == row.TempID);
            }
            s.Stop();
            Console.WriteLine("By string equals {0:N0}ms", s.ElapsedMilliseconds);

            // ToDictionary throws if two rows share an ID.
            var tempids = rows.ToDictionary(x => x.TempID, x=>new {Latitude= x.Latitude, Longitude = x.Longitude});
            s.Reset();
            s.Start();
            foreach(var row in rows)
            {
                var temp = tempids[row.TempID];              
            }
            s.Stop();
            Console.WriteLine("By string dictionary {0:N0}ms", s.ElapsedMilliseconds);

            MemoryCache cache = new MemoryCache("foo");
            // Entries expire 30 minutes after insertion, and a null read in the timed loop counts
            // as a miss.
            foreach (var row in rows)
                cache.Add(row.TempID, row, DateTimeOffset.Now.AddMinutes(30));


            var misses = 0;
            s.Reset();
            s.Start();
            foreach (var row in rows)
            {
                var temp = cache[row.TempID];
                if (temp == null)
                    misses++;
            }
            s.Stop();
            Console.WriteLine("By MemoryCache {0:N0}ms with {1:N0} misses", s.ElapsedMilliseconds, misses);
            Console.ReadLine();
        }
    }
}
