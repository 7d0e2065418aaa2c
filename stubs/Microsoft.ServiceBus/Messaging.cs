// Stand-in for the Service Bus topic client (not served here, and its cloud broker can't be had):
// only the members AzureTopicExample calls. Sender and listeners share one process, so the
// broker is a set of in-process queues, one per subscription of a topic.
using System;
using System.Collections.Concurrent;

namespace Microsoft.ServiceBus.Messaging
{
    public class BrokeredMessage
    {
        private readonly object body;

        public BrokeredMessage(object body)
        {
            this.body = body;
        }

        public T GetBody<T>()
        {
            return (T)body;
        }

        /// <summary>
        /// Receive has already taken the message off its subscription, so nothing is left to settle.
        /// </summary>
        public void Complete()
        {
        }
    }

    public class TopicClient
    {
        /// <summary>
        /// Every topic's subscriptions, by topic path and subscription name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, BlockingCollection<BrokeredMessage>>> Topics =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, BlockingCollection<BrokeredMessage>>>();

        private readonly ConcurrentDictionary<string, BlockingCollection<BrokeredMessage>> subscriptions;

        private TopicClient(ConcurrentDictionary<string, BlockingCollection<BrokeredMessage>> subscriptions)
        {
            this.subscriptions = subscriptions;
        }

        internal static ConcurrentDictionary<string, BlockingCollection<BrokeredMessage>> Subscriptions(string connectionString, string topicName)
        {
            return Topics.GetOrAdd(connectionString + "|" + topicName, _ => new ConcurrentDictionary<string, BlockingCollection<BrokeredMessage>>());
        }

        public static TopicClient CreateFromConnectionString(string connectionString, string topicName)
        {
            return new TopicClient(Subscriptions(connectionString, topicName));
        }

        /// <summary>
        /// Puts a copy of the message on every subscription the topic has now.
        /// </summary>
        public void Send(BrokeredMessage message)
        {
            foreach (var subscription in subscriptions.Values)
                subscription.Add(new BrokeredMessage(message.GetBody<object>()));
        }
    }

    public class SubscriptionClient
    {
        private readonly BlockingCollection<BrokeredMessage> queue;

        private SubscriptionClient(BlockingCollection<BrokeredMessage> queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Creates the subscription on the topic when it does not exist yet.
        /// </summary>
        public static SubscriptionClient CreateFromConnectionString(string connectionString, string topicName, string subscriptionName)
        {
            return new SubscriptionClient(TopicClient.Subscriptions(connectionString, topicName)
                .GetOrAdd(subscriptionName, _ => new BlockingCollection<BrokeredMessage>()));
        }

        public static string FormatSubscriptionPath(string topicPath, string subscriptionName)
        {
            return string.Format("{0}/Subscriptions/{1}", topicPath, subscriptionName);
        }

        /// <summary>
        /// The next message, or null when none arrives within the wait.
        /// </summary>
        public BrokeredMessage Receive(TimeSpan serverWaitTime)
        {
            BrokeredMessage message;
            return queue.TryTake(out message, serverWaitTime) ? message : null;
        }
    }
}
