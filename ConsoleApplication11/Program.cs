/*
 * Starts three tasks that each sleep one second and print a digit, then calls each blocking and
 * timed wait overload of Task.Wait, Task.WaitAll and Task.WaitAny.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ConsoleApplication11
{
    class Program
    {
        static Action firstAction, secondAction, thirdAction;

        static void Main(string[] args)
        {
            // The three tasks run concurrently, so the digits may print in any order after about
            // one second.
            var t1 = Task.Factory.StartNew(() => 
                {
                    Thread.Sleep(1000);
                    Console.WriteLine("1");
                });
            var t2 = Task.Factory.StartNew(() => 
                {
                    Thread.Sleep(1000);
                    Console.WriteLine("2");
                });
            var t3 = Task.Factory.StartNew(() => 
                {
                    Thread.Sleep(1000);
                    Console.WriteLine("3");
                });

            t1.Wait();
            // After the untimed Wait above, t1 has already finished, so this wait and the next
            // return true at once.
            var flag1 = t1.Wait(1000);//等待时间戳，1秒
            var flag2 = t1.Wait(TimeSpan.FromMinutes(1));//等到时间间隔，1分钟

            Task.WaitAll(new[] {t1, t2, t3});//等待所有任务完成
            var flag4 = Task.WaitAll(new[] {t1, t2, t3}, 1000);//等到时间戳，1秒
            var flag5 = Task.WaitAll(new[] {t1, t2, t3}, TimeSpan.FromMinutes(1));//等到时间间隔，1分钟
            // WaitAny returns the array index of a finished task rather than a bool, and every
            // task is already complete here.
            var flag6 = Task.WaitAny(new[] {t1, t2, t3});//等待任何一个任务完成
            var flag7 = Task.WaitAny(new[] {t1, t2, t3}, 1000);//等到时间戳，1秒
            var flag8 = Task.WaitAny(new[] {t1, t2, t3}, TimeSpan.FromMinutes(1));//等到时间间隔，1分钟

            Console.ReadLine();
        }
    }
}
