// Stand-in for the cloud cache client's DataCache (not served here): only the members
// AzureCachesExample calls, kept in this process by System.Runtime.Caching.MemoryCache.
using System;
using System.Runtime.Caching;

namespace Microsoft.ApplicationServer.Caching
{
    public class DataCache
    {
        private readonly MemoryCache cache = new MemoryCache("DataCache");

        /// <summary>
        /// The cached value, or null when the key is missing or expired.
        /// </summary>
        public object this[string key]
        {
            get { return cache.Get(key); }
        }

        /// <summary>
        /// Keeps the value under the key until the timeout has passed.
        /// </summary>
        public void Add(string key, object value, TimeSpan timeout)
        {
            cache.Add(key, value, DateTimeOffset.Now.Add(timeout));
        }
    }
}
