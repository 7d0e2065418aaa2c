/*
 * Fetches a web page asynchronously, printing a dot every 100 ms until the response arrives, then
 * reports the body's UTF-8 character count as KB.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;

namespace ConsoleApplication3
{
    class Program
    {
        static void Main(string[] args)
        {
            string url = "http://www.google.com";
            Console.Write("Asking for {0}", url);
            WebRequest request = WebRequest.Create(url);
            IAsyncResult async = request.BeginGetResponse(null, null);
            while (!async.IsCompleted) { Console.Write("."); Thread.Sleep(100); }
            Console.WriteLine(" OK");
            int size = 0;
            // Each decoded character adds one to size, so a multi-byte character counts once and
            // the total is characters, not bytes.
            using (WebResponse response = request.EndGetResponse(async))
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                while (!reader.EndOfStream && reader.Read() >= 0) size++;
            // For example, 2048 characters print as 2.0KB.
            Console.WriteLine("Total size: {0:N1}KB", size / 1024.0);
            Console.WriteLine("END");
            Console.ReadLine();
        }
    };
}
