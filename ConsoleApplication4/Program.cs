/*
 * Starts three asynchronous delegate calls 100 ms apart without waiting for them, so "END" prints
 * before any result. Each call sleeps three seconds, returns a millisecond value, and its
 * completion callback prints it.
 */
using System;
using System.Threading;

namespace ConsoleApplication4
{
    class Program
    {
        static void Main(string[] args)
        {
            Func<int> source = OnCreateInteger;

            // The delegate itself is passed as the state object so the callback can call EndInvoke
            // on the same instance that began the call.
            source.BeginInvoke(OnHandleInteger, source);
            System.Threading.Thread.Sleep(100);
            source.BeginInvoke(OnHandleInteger, source);
            System.Threading.Thread.Sleep(100);
            source.BeginInvoke(OnHandleInteger, source);

            Console.WriteLine("END");
            // Blocking here keeps the process alive while the calls are still sleeping.
            Console.ReadLine();
        }

        static void OnHandleInteger(IAsyncResult ar)
        {
            Func<int> oper = (Func<int>)ar.AsyncState;
            Console.WriteLine("Async operation returned {0}", oper.EndInvoke(ar));
        }

        static int OnCreateInteger()
        {
            Thread.Sleep(3000);
            // Only the millisecond component, 0 to 999, is returned.
            return DateTime.Now.Millisecond;
        }
    }
}
