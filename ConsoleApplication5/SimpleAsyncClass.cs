/*
 * Produces the clock's millisecond after a three-second pause, either blocking the caller or
 * through delegate BeginInvoke. The asynchronous path passes the delegate along as state, so the
 * completion callback can call EndInvoke on it and raise ProcessSomethingCompleted with the value.
 * Event accessors replace the handler field with a compare-and-exchange loop, so concurrent
 * subscribes and unsubscribes are not lost.
 */
using System;
using System.Threading;

namespace ConsoleApplication5
{
    public class SimpleAsyncClass
    {
        private EventHandler<int> internalProcessSomethingCompleted;

        public int ProcessSomething()
        {
            Thread.Sleep(3000);
            // Yields 0 to 999, the millisecond part of the clock when the sleep ends.
            return DateTime.Now.Millisecond;
        }

        public void ProcessSomethingAsync()
        {
            Func<int> asyncCaller = ProcessSomething;  // create a pointer to the defined function
            // The delegate goes in as AsyncState because the callback needs that same instance for
            // EndInvoke.
            asyncCaller.BeginInvoke(InnerProcessSomethingCompleted, asyncCaller);
        }

        private void InnerProcessSomethingCompleted(IAsyncResult ar)
        {
            Func<int> caller = (Func<int>)ar.AsyncState;
            // EndInvoke runs with or without a handler, so the call's resources are released.
            int result = caller.EndInvoke(ar);
            if (internalProcessSomethingCompleted != null)
                internalProcessSomethingCompleted(this, result);
        }

        public event EventHandler<int> ProcessSomethingCompleted
        {
            add
            {
                EventHandler<int> handler = internalProcessSomethingCompleted;
                EventHandler<int> prevHandler;

                do
                {
                    prevHandler = handler;
                    EventHandler<int> newHandler = (EventHandler<int>)Delegate.Combine(prevHandler, value);

                    // CompareExchange returns the field's prior value, which differs from
                    // prevHandler only when another thread changed the field; the loop then
                    // retries from that value.
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<int>>(
                                                                    ref internalProcessSomethingCompleted, newHandler, prevHandler);
                } while ((object)handler != prevHandler);
            }
            remove
            {
                EventHandler<int> handler = internalProcessSomethingCompleted;
                EventHandler<int> prevHandler;

                do
                {
                    prevHandler = handler;
                    EventHandler<int> newestHandler = (EventHandler<int>)Delegate.Remove(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<int>>(
                                                        ref internalProcessSomethingCompleted, newestHandler, prevHandler);
                } while ((object)handler != prevHandler);
            }
        }

    }
}
