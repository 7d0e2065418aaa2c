/*
 * Starts a task that launches a child attached to it, then polls the parent's status every 100 ms
 * until it completes.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace ConsoleApplication10
{
    class Program
    {
        private static Action firstAction;
        private static Action secondAction;

        static void Main(string[] args)
        {
            Console.WriteLine("Task1");

            Task task1 = Task.Factory.StartNew(() =>
            {
                Console.WriteLine("Task 2");
                // Attaching makes task1 reach RanToCompletion only after this child's one-second
                // sleep ends.
                Task task2 = Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1000);
                    Console.WriteLine("Task 2 OK");
                }, TaskCreationOptions.AttachedToParent);
            });

            // While the child sleeps, the printed status is typically
            // WaitingForChildrenToComplete.
            while (task1.Status != TaskStatus.RanToCompletion)
            {
                Console.WriteLine("Task1: {0}", task1.Status);
                Thread.Sleep(100);
            }

            Console.WriteLine("Task1 OK");

            Console.ReadLine();
        }
    }
}
