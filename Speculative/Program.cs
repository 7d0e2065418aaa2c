/*
 * Runs three identical workers at once and keeps whichever finishes first; one shared token then
 * stops the rest, which poll it while they wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Speculative
{
    class Program
    {
        static readonly Random random = new Random();

        static void Main(string[] args)
        {
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {
                // The token reaches TaskWorker only as the boxed state object, which is why the
                // worker casts it back.
                using (var t1 = Task.Factory.StartNew(TaskWorker, cts.Token))
                {
                    using (var t2 = Task.Factory.StartNew(TaskWorker, cts.Token))
                    {
                        using (var t3 = Task.Factory.StartNew(TaskWorker, cts.Token))
                        {
                            var tasks = new[] { t1, t2, t3 };
                            // WaitAny gives the array index of the first finished task, so if t2
                            // wins, whichTask is 1.
                            var whichTask = Task.WaitAny(tasks);
                            // The losers see this on their next check, within about 100 ms.
                            cts.Cancel();
                            Console.WriteLine("The fastest result is {0} from task index {1}", tasks[whichTask].Result, whichTask);

                            try
                            {
                                Task.WaitAll(tasks);
                            }
                            catch (AggregateException ex)
                            {
                                // The losers' cancellation exceptions count as handled, and any
                                // other failure is rethrown.
                                ex.Handle(e => e is OperationCanceledException);
                            }
                        }
                    }
                }
            }

            Console.ReadLine();
        }

        private static int TaskWorker(object token_as_object)
        {
            var token = (CancellationToken)token_as_object;
            // The run time is 1 to 9 whole seconds, since the upper bound of Next is exclusive.
            // Random is not safe for threads, so the workers take turns with it.
            DateTime endTime;
            lock (random) endTime = DateTime.Now.AddSeconds(random.Next(1, 10));
            while(DateTime.Now < endTime)
            {
                token.ThrowIfCancellationRequested();
                System.Threading.Thread.Sleep(100);
            }
            // The result lies from 1 to 999.
            lock (random) return random.Next(1, 1000);
        }
    }
}
