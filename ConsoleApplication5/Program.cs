/*
 * Prints a blocking result, then subscribes a handler and starts the same work in the background;
 * ReadLine keeps the process alive so the callback can print.
 */
using System;

namespace ConsoleApplication5
{
    class Program
    {
        static void Main(string[] args)
        {
            SimpleAsyncClass instance = new SimpleAsyncClass();
            Console.WriteLine("Sync value: {0}", instance.ProcessSomething());
            instance.ProcessSomethingCompleted += instance_ProcessSomethingCompleted;
            instance.ProcessSomethingAsync();
            Console.WriteLine("END");
            Console.ReadLine();

        }

        static void instance_ProcessSomethingCompleted(object sender, int e)
        {
            Console.WriteLine("Async value: {0}", e);
        }
    }
}
