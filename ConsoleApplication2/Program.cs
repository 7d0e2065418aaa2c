/*
 * Fills a 1 KB buffer with random bytes through an asynchronous delegate call, polls until that
 * finishes, then hashes the buffer with MD5 the same way and reads back the Base64 result. Both
 * workers share the one array, so hashing starts only after filling completes.
 */
using System;
using System.Threading;
using System.Security.Cryptography;

namespace ConsoleApplication2
{
    class Program
    {
        static void Main(string[] args)
        {
            // Lots of Thread.Sleep() calls are so that we can see what
            // sequence of steps is used with the asynchronous pattern.

            byte[] data = new byte[1024];

            Action<byte[]> computer = ComputeComplexData;

            Console.Write("Starting data computation...");

            // BeginInvoke returns at once while the method runs on a pool thread; IsCompleted is
            // the only signal polled.
            IAsyncResult lBeginResult1 = computer.BeginInvoke(data, null, null);
            while (!lBeginResult1.IsCompleted)
            {
                Console.Write(".");
                Thread.Sleep(100);
            }
            Console.WriteLine(" OK");

            Func<byte[], string> hasher = ComputeHash64;

            Console.Write("Starting hash computation...");

            IAsyncResult lBeginResult2 = hasher.BeginInvoke(data, null, null);

            while (!lBeginResult2.IsCompleted)
            {
                Console.Write(".");
                Thread.Sleep(100);
            }

            // EndInvoke hands back ComputeHash64's return value and rethrows any exception it
            // raised.
            string hash = hasher.EndInvoke(lBeginResult2);

            Console.WriteLine(" OK");

            Console.WriteLine("END");
            Console.ReadLine();
        }

        static void ComputeComplexData(byte[] data)
        {
            Random lRandom = new Random();
            Thread.Sleep(3000);
            // NextBytes overwrites the caller's array in place, which is how Main receives the
            // data without a return value.
            lRandom.NextBytes(data);
        }

        public static string ComputeHash64(byte[] data)
        {
            using (MD5CryptoServiceProvider lHash = new MD5CryptoServiceProvider())
            {
                Thread.Sleep(3000);
                byte[] result = lHash.ComputeHash(data);
                // MD5 yields 16 bytes, so the Base64 string is 24 characters including two padding
                // signs.
                return Convert.ToBase64String(result);
            }
        }
    }
}
