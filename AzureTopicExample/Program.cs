/*
 * Sends lines typed at the console to a Service Bus topic and prints them as they are read back
 * from two subscriptions, "sub1" and "sub2". Main starts one receive loop per subscription and
 * then loops forever, sending each typed line as a message. Each receive loop hands every message
 * it gets to a handler that busy-waits, prints the subscription path and text, then completes the
 * message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;

namespace AzureTopicExample
{
    class Program
    {
        static string connectionString ="Endpoint=sb://samplebus1.servicebus.example/;SharedAccessKeyName=default;SharedAccessKey=<shared-access-key>";
        static string topicName = "tnxvtopic1";

        static void Main(string[] args)
        {
            var topicClient = TopicClient.CreateFromConnectionString(connectionString, topicName);

            // The returned tasks are not awaited, so both loops run in the background while Main
            // stays on console input.
            StartSubscription2Async();
            StartSubscription1Async();

            while (true)
            {
                Console.Clear();
                Console.WriteLine("Write a message");
                var text = Console.ReadLine();
                topicClient.Send(new BrokeredMessage(text));
                Console.WriteLine("RETURN TO CONTINUE");
                Console.ReadLine();
            }
            
            
        }


        /// <summary>
        /// LongRunning asks for a dedicated thread for this endless loop; Receive returns null
        /// after 3 seconds without a message, and that case is skipped.
        /// </summary>
        static Task SubcribeToTopicAsync(string subscriptionName, Action<BrokeredMessage> messageHandler)
        {
            return Task.Factory.StartNew(() =>
            {
                var subscriptionClient = SubscriptionClient.CreateFromConnectionString(connectionString, topicName, subscriptionName);

                while (true)
                {
                    var result = subscriptionClient.Receive(TimeSpan.FromSeconds(3));
                    if (result != null)
                    {
                        messageHandler(result);
                    }
                }
            }, TaskCreationOptions.LongRunning);

        }

        private static void StartSubscription1Async()
        {
            var subscription = "sub1";
            SubcribeToTopicAsync(subscription, msg =>
            {

                var text = msg.GetBody<string>();
                // Simulates work; sub2 spins twice as long, so its output lags.
                Thread.SpinWait(1000000);
                Console.WriteLine("{0} -> {1}", SubscriptionClient.FormatSubscriptionPath(topicName, subscription), text);
                // Completing removes the message from the subscription, so it is not delivered
                // again once its lock ends.
                msg.Complete();
            });
        }

        private static void StartSubscription2Async()
        {
            var subscription = "sub2";
            SubcribeToTopicAsync(subscription, msg =>
            {
                var text = msg.GetBody<string>();
                Thread.SpinWait(2000000);
                Console.WriteLine("{0} -> {1}", SubscriptionClient.FormatSubscriptionPath(topicName, subscription), text);
                msg.Complete();
            });
        }


    }
}
