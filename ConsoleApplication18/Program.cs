/*
 * Attaches handlers for first-chance and unhandled exceptions to the current app domain, then
 * throws an uncaught exception, so the first-chance handler runs before the unhandled one.
 */
using System;

namespace ConsoleApplication18
{
    class Program
    {
        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.FirstChanceException += AnyExceptionOccurred;
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionOccurred;

            // The throw must follow the subscriptions, and the process still terminates after the
            // empty unhandled handler returns.
            throw new Exception("HI");
        }

        static void AnyExceptionOccurred(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {

        }

        static void UnhandledExceptionOccurred(object sender, UnhandledExceptionEventArgs e)
        {

        }

    }
}
