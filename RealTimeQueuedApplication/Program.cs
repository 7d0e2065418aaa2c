using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace RealTimeQueuedApplication
{
    class Program
    {
        // Keep track of the time and messages.
        private static readonly Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Holds every byte read, including duplicates; one reader enqueues and one processor
        /// dequeues.
        /// </summary>
        private static readonly ConcurrentQueue<char> AllMessagesQueue = new ConcurrentQueue<char>();
        private static readonly ConcurrentQueue<char> ValidMessagesQueue = new ConcurrentQueue<char>();

        static void Main(string[] args)
        {
            // LongRunning gives each endless loop its own thread instead of tying up a pool
            // thread.
            var tasks = new Task[]
            {
                Task.Factory.StartNew(OnDataReaderTask, TaskCreationOptions.LongRunning),
                Task.Factory.StartNew(OnDataProcessorTask, TaskCreationOptions.LongRunning),
                Task.Factory.StartNew(OnDataWriterTask, TaskCreationOptions.LongRunning),
            };

            // WaitAny returns as soon as any stage ends; each stage loops forever, so reaching the
            // next line means one threw or stopped.
            Task.WaitAny(tasks);
            Console.WriteLine("Abnormal exit!");
        }

        private static void OnDataReaderTask()
        {
            // Listen on port 8080 on all interfaces and accept one client at a time.
            var server = new TcpListener(IPAddress.Any, 8080);
            server.Start();

            while (true)
            using (var client = server.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                while (true)
                {
                    // ReadByte blocks until data arrives and returns -1 once the client closes,
                    // after which the next client is accepted.
                    var value = stream.ReadByte();
                    if (value >= 0)
                    {
                        // Casting a byte to char maps 0-255 directly, with no text decoding.
                        AllMessagesQueue.Enqueue((char)value);

                        // Restart the clock whenever a byte is received.
                        stopwatch.Reset();
                        stopwatch.Start();
                    }
                    else break;

                    // The one millisecond pause keeps the polling loops from spinning a core while
                    // queues are empty.
                    Thread.Sleep(1);
                }
            }
        }

        private static void OnDataProcessorTask()
        {
            // Starts as '\0', so a leading zero byte is treated as a duplicate of nothing yet seen
            // and dropped.
            char previous = '\0';

            while (true)
            {
                char value;
                if (AllMessagesQueue.TryDequeue(out value))
                {
                    // Only consecutive repeats are dropped; "aba" passes all three bytes.
                    if (value != previous)
                    {
                        previous = value;
                        ValidMessagesQueue.Enqueue(value);
                    }
                    else
                    {
                        // Stop the clock on duplicate.
                        stopwatch.Stop();
                    }
                }

                Thread.Sleep(1);
            }
        }

        private static void OnDataWriterTask()
        {
            while (true)
            {
                char value;
                if (ValidMessagesQueue.TryDequeue(out value))
                {
                    // Stop the clock at the endpoint. 
                    stopwatch.Stop();

                    // Write the actual time difference between reading and transforming the data.
                    Debug.WriteLine(string.Format("Message crossed tasks in {0:N0}ms", stopwatch.ElapsedMilliseconds));
                    Console.Write(value);
                }

                Thread.Sleep(1);
            }
        }
    }
}
