/*
 * Runs each sample console program as its own process through ProgramRun and checks what it
 * prints, its exit code, or both. Output arrives asynchronously, so a test first waits for a
 * pattern and then asserts on the whole output collected so far. Disposing the run kills a program
 * that is still running. Some tests feed the program: typed lines, a loopback HTTP server used as
 * its proxy, a TCP client, a CSV path, or the local Redis connection string as an argument.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Backend.Tests
{
    /// <summary>
    /// One test a console program, started as its user starts it.
    /// </summary>
    [TestClass]
    public class ProgramTests
    {
        /// <summary>
        /// Counts the regex matches. It serves both as a wait condition and as a check of how often
        /// a line appeared.
        /// </summary>
        static int Count(string output, string pattern) => Regex.Matches(output, pattern).Count;

        [TestMethod]
        public void BeginInvokePollingPrintsDotsOkTwiceAndEnd()
        {
            using (var run = new ProgramRun("ConsoleApplication2"))
            {
                run.WaitFor(o => o.Contains("END\n"));
                // Anchored at both ends with \n between lines, so an extra or reordered line
                // fails. \.+ allows any number of polling dots.
                StringAssert.Matches(run.Output, new Regex(@"^Starting data computation\.+ OK\nStarting hash computation\.+ OK\nEND\n$"));
                // Enter answers the program's closing prompt. Exit code 0 means it then ended
                // normally.
                Assert.AreEqual(0, run.Enter());
            }
        }

        [TestMethod]
        public void FromAsyncGivesBothResults()
        {
            using (var run = new ProgramRun("ConsoleApplication6"))
            {
                run.WaitFor(o => Count(o, @"From async [12]: \d+\n") == 2);
                // The tags must read 1 then 2 in print order. The values beside them must fall in
                // 0..999.
                CollectionAssert.AreEqual(new[] { 1, 2 }, run.Numbers(@"From async (\d):"));
                Assert.IsTrue(run.Numbers(@"From async \d: (\d+)").All(n => n >= 0 && n <= 999));
            }
        }

        [TestMethod]
        public void InterlockedIncrementsReachTwenty()
        {
            using (var run = new ProgramRun("ConsoleApplication8"))
            {
                run.WaitFor(o => Count(o, @"Interlocked increment: \d+\n") == 10);
                // Only the maximum is checked, because lines from concurrent increments may print
                // out of order.
                Assert.AreEqual(20, run.Numbers(@"Interlocked increment: (\d+)").Max());
            }
        }

        [TestMethod]
        public void ThreadPoolLimitsThenCountedLines()
        {
            using (var run = new ProgramRun("ConsoleApplication1"))
            {
                // At least three counted lines suffice. IsSubsetOf only needs 1, 2 and 3 among
                // them, whatever else is printed.
                run.WaitFor(o => Count(o, @"-> c= \d+\n") >= 3);
                // The first line must show exactly these pool limits, so this check depends on the
                // runtime's thread-pool settings.
                StringAssert.StartsWith(run.Output, "ThreadPool\tMin:256\tMax:4096\n");
                CollectionAssert.IsSubsetOf(new[] { 1, 2, 3 }, run.Numbers(@"-> c= (\d+)"));
            }
        }

        [TestMethod]
        public void UnhandledExceptionKillsTheProcess()
        {
            using (var run = new ProgramRun("ConsoleApplication18"))
            {
                // No input is given. The process must end by itself, and a nonzero code plus the
                // exception text on stderr show that it died of the exception.
                Assert.AreNotEqual(0, run.WaitForExit());
                StringAssert.Contains(run.Error, "System.Exception: HI");
            }
        }

        [TestMethod]
        public void CallbacksReturnAfterEnd()
        {
            using (var run = new ProgramRun("ConsoleApplication4"))
            {
                run.WaitFor(o => Count(o, @"Async operation returned \d+\n") == 3);
                // END printed first means the main flow finished before any of the three callbacks
                // printed.
                StringAssert.StartsWith(run.Output, "END\n");
            }
        }

        [TestMethod]
        public void AsyncWebRequestCountsTheBody()
        {
            // Port 0 lets the system choose a free port. The program reaches this server through
            // http_proxy, so no outside network is used.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // Reads the request headers up to the blank line that ends them, and only then
                    // answers.
                    while (reader.ReadLine() != "") { }
                    // A 3072-byte body, which the program must report as 3.0KB. Connection: close
                    // ends the exchange after this one response.
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 3072\r\nConnection: close\r\n\r\n" + new string('x', 3072));
                    stream.Write(answer, 0, answer.Length);
                }
            });
            server.Start();
            var proxy = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)listener.LocalEndpoint).Port);
            using (var run = new ProgramRun("ConsoleApplication3", httpProxy: proxy))
            {
                run.WaitFor(o => o.Contains("END\n"));
                StringAssert.Contains(run.Output, "Total size: 3.0KB\n");
            }
            listener.Stop();
        }

        [TestMethod]
        public void SyncValueEndThenAsyncValueFromTheEvent()
        {
            using (var run = new ProgramRun("ConsoleApplication5"))
            {
                // Up to 20 seconds, because the async value comes from an event after END.
                run.WaitFor(o => o.Contains("Async value"), 20);
                StringAssert.Matches(run.Output, new Regex(@"^Sync value: \d+\nEND\nAsync value: \d+"));
            }
        }

        /// <summary>
        /// The same time on consecutive lines, then a later one about five seconds on.
        /// </summary>
        static void AssertTimeCachedForFiveSeconds(ProgramRun run)
        {
            // Waits until exactly two distinct non-empty lines exist: the cached time and the one
            // that follows its expiry.
            run.WaitFor(o => o.Split('\n').Select(l => l.Trim()).Where(l => l != "").Distinct().Count() == 2, 20);
            var times = run.Output.Split('\n').Select(l => l.Trim()).Where(l => l != "").Select(DateTime.Parse).ToArray();
            // Two equal leading lines show that the second time was served from the cache.
            Assert.AreEqual(times[0], times[1]);
            var later = times.First(t => t != times[0]);
            // The new time must be 5 seconds after the first, give or take 1.5, to absorb polling
            // and printing delays.
            Assert.AreEqual(5, (later - times[0]).TotalSeconds, 1.5);
        }

        [TestMethod]
        public void DataCacheKeepsTheTimeForFiveSeconds()
        {
            using (var run = new ProgramRun("AzureCachesExample"))
                AssertTimeCachedForFiveSeconds(run);
        }

        [TestMethod]
        public void AttachedChildFinishesBeforeItsParent()
        {
            using (var run = new ProgramRun("ConsoleApplication10"))
            {
                run.WaitFor(o => o.Contains("Task1 OK\n"));
                var lines = run.Output.Split('\n').ToList();
                // IndexOf gives -1 for a missing line, and -1 would sort first. So once Task1 is
                // found, matching the sorted order also proves the other lines are present, and
                // present in this order.
                var order = new[] { "Task1", "Task 2", "Task 2 OK", "Task1 OK" }.Select(l => lines.IndexOf(l)).ToArray();
                CollectionAssert.AreEqual(order.OrderBy(i => i).ToArray(), order);
                Assert.IsTrue(order[0] >= 0);
            }
        }

        [TestMethod]
        public void LockAndMonitorPrintNothingAndEndOnEnter()
        {
            using (var run = new ProgramRun("ConsoleApplication9"))
            {
                // The program waits for Enter without printing. An empty Output after it exits
                // confirms that nothing was written.
                Assert.AreEqual(0, run.Enter());
                Assert.AreEqual("", run.Output);
            }
        }

        [TestMethod]
        public void TopicMessageReachesBothSubscriptionsOnce()
        {
            using (var run = new ProgramRun("AzureTopicExample"))
            {
                run.WaitFor(o => o.Contains("Write a message"));
                // A message reaches only the subscriptions that exist when it is sent, so the
                // listeners get time to subscribe first.
                Thread.Sleep(1000);
                run.Type("hello topic");
                run.WaitFor(o => o.Contains("sub1 -> hello topic") && o.Contains("sub2 -> hello topic"));
                // A second pause gives any duplicate delivery time to appear before each line is
                // counted exactly once.
                Thread.Sleep(1000);
                // The subscription path has the form topic/Subscriptions/name.
                Assert.AreEqual(1, Count(run.Output, "tnxvtopic1/Subscriptions/sub1 -> hello topic\n"));
                Assert.AreEqual(1, Count(run.Output, "tnxvtopic1/Subscriptions/sub2 -> hello topic\n"));
            }
        }

        [TestMethod]
        public void WorkersPrintIdsThatAreMultiplesOf23()
        {
            using (var run = new ProgramRun("ConcurrencyWorkbanch"))
            {
                // Up to 120 seconds for the first id. Every id printed by then must divide by 23.
                run.WaitFor(o => Count(o, @"New id: \d+\n") >= 1, 120);
                Assert.IsTrue(run.Numbers(@"New id: (\d+)").All(n => n % 23 == 0));
            }
        }

        [TestMethod]
        public void ThreeTasksPrintOneTwoThree()
        {
            using (var run = new ProgramRun("ConsoleApplication11"))
            {
                // Counts lines that end in a digit. AreEquivalent ignores order, because the tasks
                // may print in any order.
                run.WaitFor(o => Count(o, @"\d\n") == 3);
                CollectionAssert.AreEquivalent(new[] { 1, 2, 3 }, run.Numbers(@"(\d)\n"));
                Assert.AreEqual(0, run.Enter());
            }
        }

        [TestMethod]
        public void WaitAllGathersBothFailures()
        {
            using (var run = new ProgramRun("ConsoleApplication12"))
            {
                run.WaitFor(o => Count(o, @"Hi \d\n") == 2);
                // Both tasks' messages must appear, in any order.
                CollectionAssert.AreEquivalent(new[] { 1, 2 }, run.Numbers(@"Hi (\d)"));
            }
        }

        [TestMethod]
        public void BarrierReleasesAllFourTogether()
        {
            using (var run = new ProgramRun("ConsoleApplication14"))
            {
                run.WaitFor(o => Count(o, "Completed\n") == 4, 20);
                // All four waits print before the release line and all four completions after it,
                // so no participant passed the barrier early.
                StringAssert.Matches(run.Output, new Regex(@"^(.* Waiting barrier\.\.\.\n){4}Barrier reached successfully!\n(.* Completed\n){4}$"));
            }
        }

        [TestMethod]
        public void MainThreadAndTasksPrintTheirIds()
        {
            using (var run = new ProgramRun("ConsoleApplication16"))
                run.WaitFor(o => Count(o, @"Thread \d+\n") == 6);
        }

        [TestMethod]
        public void ThreadLocalAndThreadStaticStartAfreshOnEachThread()
        {
            using (var run = new ProgramRun("ConsoleApplication7"))
            {
                run.WaitFor(o => Count(o, "Interlocked: \\d+\n") == 10);
                // Every one of the ten lines must show 11 for the thread-local value and 1 for the
                // thread-static one, while the shared counter reaches 20.
                Assert.AreEqual(10, Count(run.Output, "\tLocalized: 11\tStatic: 1\t"));
                Assert.AreEqual(20, run.Numbers(@"Interlocked: (\d+)").Max());
            }
        }

        [TestMethod]
        public void EntityFrameworkLoadsTheModelAndStopsOnOpeningSqlServer()
        {
            using (var run = new ProgramRun("EntityFrameworkWorkbanch"))
            {
                // 60 seconds allows for loading the model. The program must fail when the provider
                // opens its connection; a MetadataException would mean the model itself failed to
                // load.
                Assert.AreNotEqual(0, run.WaitForExit(60));
                StringAssert.Contains(run.Error, "System.Data.Entity.Core.EntityException: The underlying provider failed on Open.");
                Assert.IsFalse(run.Error.Contains("MetadataException"));
            }
        }

        [TestMethod]
        public void PlinqOverTheSlowIteratorPrintsMultiplesOf12()
        {
            using (var run = new ProgramRun("EnumeratorExample"))
            {
                run.WaitFor(o => Count(o, @"-> \d+\n") >= 2, 60);
                Assert.IsTrue(run.Numbers(@"-> (\d+)").All(n => n % 12 == 0));
            }
        }

        [TestMethod]
        public void LinqQueriesAreBuiltAndNothingIsPrinted()
        {
            using (var run = new ProgramRun("LinqExamples"))
            {
                Assert.AreEqual(0, run.WaitForExit());
                Assert.AreEqual("", run.Output);
            }
        }

        [TestMethod]
        public void PositionsAreTimedAndAllFoundInMemoryCache()
        {
            // The CSV path is relative to the repository root, which ProgramRun uses as the
            // working directory.
            using (var run = new ProgramRun("BelvaRel", "BelvaRel/positions_export.csv"))
            {
                run.WaitFor(o => o.Contains("misses\n"));
                // Four timing lines in this order, the last of which must report 0 misses.
                StringAssert.Matches(run.Output, new Regex(@"^By lat/lon \d+ms\nBy string equals \d+ms\nBy string dictionary \d+ms\nBy MemoryCache \d+ms with 0 misses\n$"));
            }
        }

        [TestMethod]
        public void TwoLevelCacheServesNewThenLocalThenRedis()
        {
            // Deletes the key first, so the program's first read creates a new value.
            Redis.Database.KeyDelete("time");
            using (var run = new ProgramRun("MlRedisExample", Redis.ConnectionString))
            {
                run.WaitFor(o => o.Contains("redis ->"), 20);
                // The \1 backreference makes every local and redis line carry exactly the value
                // that was first created.
                StringAssert.Matches(run.Output, new Regex(@"^new -> (.+)\n(local -> \1\n)+redis -> \1\n"));
            }
        }

        [TestMethod]
        public void InvoiceIsSavedSequentiallyThenInParallel()
        {
            using (var run = new ProgramRun("Parallelism"))
            {
                Assert.AreEqual(0, run.WaitForExit());
                // Each line appears twice, once from the sequential save and once from the
                // parallel save, both for the same invoice.
                Assert.AreEqual(2, Count(run.Output, "Invoice 10 saved for order 125213\n"));
                Assert.AreEqual(2, Count(run.Output, "Order 125213 status set to Invoiced\n"));
                Assert.AreEqual(2, Count(run.Output, "Admin: invoice 10 amount 1500 customer 150\n"));
            }
        }

        [TestMethod]
        public void ChunkPartitionerFeedsPlinq()
        {
            using (var run = new ProgramRun("Partitions"))
                run.WaitFor(o => Count(o, @"Item \d+ Task \d+ Thread \d+\n") >= 3);
        }

        [TestMethod]
        public void SecondStepSeesOnlyEvenNumbers()
        {
            using (var run = new ProgramRun("PlinqExamples"))
            {
                run.WaitFor(o => Count(o, @"Step 2 -> Checking \d+\n") >= 2);
                var first = run.Numbers(@"Step 1 -> Checking (\d+)");
                Assert.IsTrue(run.Numbers(@"Step 2 -> Checking (\d+)").All(n => n % 2 == 0 && first.Contains(n)));
            }
        }

        [TestMethod]
        public void QueuedServerDropsConsecutiveRepeats()
        {
            using (var run = new ProgramRun("RealTimeQueuedApplication"))
            using (var client = new TcpClient())
            {
                // Retries up to 100 times, 100 ms apart, while the server starts. On the 101st
                // failure the filter no longer matches and the exception propagates.
                for (var tries = 0; !client.Connected; tries++)
                    try { client.Connect(IPAddress.Loopback, 8080); }
                    catch (SocketException) when (tries < 100) { Thread.Sleep(100); }
                // Dropping consecutive repeats turns aabbbca into abca: aa becomes a, bbb becomes
                // b, then c and a stay.
                var data = Encoding.ASCII.GetBytes("aabbbca");
                client.GetStream().Write(data, 0, data.Length);
                run.WaitFor(o => o.Length >= 4);
                // An extra pause, so any further characters would arrive before the exact
                // comparison.
                Thread.Sleep(500);
                Assert.AreEqual("abca", run.Output);
            }
        }

        [TestMethod]
        public void RedisKeepsTheTimeForFiveSeconds()
        {
            Redis.Database.KeyDelete("time");
            using (var run = new ProgramRun("RedisExample", Redis.ConnectionString))
                AssertTimeCachedForFiveSeconds(run);
        }

        [TestMethod]
        public void FastestWorkerWinsAndTheOthersAreCancelled()
        {
            using (var run = new ProgramRun("Speculative"))
            {
                run.WaitFor(o => o.Contains("from task index"), 20);
                // Exactly one line, naming a task index from 0 to 2.
                StringAssert.Matches(run.Output, new Regex(@"^The fastest result is \d+ from task index [0-2]\n$"));
                Assert.AreEqual(0, run.Enter());
            }
        }

        [TestMethod]
        public void IteratorIsConsumedTwoAtATime()
        {
            using (var run = new ProgramRun("YieldParallelism"))
            {
                run.WaitFor(o => o.Contains("END\n"), 40);
                var all = Enumerable.Range(0, 10).ToArray();
                // Every number from 0 to 9 must be both yielded and processed, in any order.
                CollectionAssert.AreEquivalent(all, run.Numbers(@"Yielding (\d+)\.\.\."));
                CollectionAssert.AreEquivalent(all, run.Numbers(@"Processing (\d+)\.\.\."));
                StringAssert.EndsWith(run.Output, "\nEND\n");
            }
        }
    }
}
