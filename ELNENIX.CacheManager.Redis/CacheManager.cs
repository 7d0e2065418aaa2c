using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace ELNENIX.CacheManager.Redis
{
    public static class CacheManager
    {
        /// <summary>
        /// Switch, set to true to receive debug trace events on cache values' retrieval/caching
        /// </summary>
        public static bool EmitsDebugTrace { get; set; } = false;

        /// <summary>
        /// Gets or sets the minutes of retention for "short" caches
        /// </summary>
        public static int ShortRetentionMinutes { get; set; } = 1;

        /// <summary>
        /// Gets or sets the minutes of retention for "long" caches
        /// </summary>
        public static int LongRetentionMinutes { get; set; } = 30;

        /// <summary>
        /// Gets or sets a value indicating whether gzip deflate should be enabled to reduce size
        /// of cached object
        /// </summary>
        public static bool EnableGZipDeflate { get; set; } = false;

        /// <summary>
        /// Use this one to enable a local memory cache: calls to Get* will first perform a lookup
        /// on local memory, much faster than Redis, through a unique key stored on Redis.
        /// This should be usually left false as Redis prevails to keep the local memory free
        /// </summary>
        public static bool EnableLocalCache { get; set; } = false;

        private static string connectionString;
        private static ConnectionMultiplexer connection;

        /// <summary>
        /// Gets or sets the redis connection string through StackExchange.ConnectionMultiplexer class
        /// </summary>

        public static string RedisConnectionString
        {
            private get { return connectionString; }
            set {
                // kill the connection if we re-write this
                if (connection != null)
                    connection.Dispose();
                connectionString = value;
                connection = ConnectionMultiplexer.Connect(value);
            }
        }

        // Task.Run leaves the caller's synchronization context behind, so blocking on Result can't
        // hold up the awaits that need it.
        public static T GetOrDrill<T>(Func<T> driller, TimeSpan timeout, string key, params string[] keys) => Task.Run(() => GetOrDrillAsync(driller, timeout, key, keys)).Result;

        /// <summary>
        /// Gets the value from the latest feasible cache level (none, local or Redis) or executes the supplied
        /// delegate if the cache item was not found
        /// </summary>
        /// <typeparam name="T">Returned value type, must be marked Serializable or with Datacontracts</typeparam>
        /// <param name="driller">Function to call if value is not available from cache</param>
        /// <param name="timeout">Time of retention for the cached item</param>
        /// <param name="key">First of the keys: will be joined with the others for a unique cache.
        /// Passing a additionnal separator is useful to prevent collisions</param>
        /// <param name="keys">Additional keys, useful to include in cache the execution context of the parameter</param>
        /// <returns>A task to await, and obtain the deserialized, cached value (either from Redis or the supplied
        /// function</returns>
        public static async Task<T> GetOrDrillAsync<T>(Func<T> driller, TimeSpan timeout, string key, params string[] keys)
        {
            var db = connection.GetDatabase();
            var cacheKey = string.Join("|", new[] { key }.Concat(keys));
            // The driller runs at most once: the fallback below gives its value, or its exception, again
            var drilled = new Lazy<T>(driller);
            try
            {
                var maybe = await db.StringGetAsync(cacheKey);
                if (!EnableLocalCache)
                {
                    if (!maybe.HasValue)
                    {
                        // Let's drill and write
                        var driller_start = DateTime.Now;
                        var resultado = drilled.Value;
                        var serialized = await Write(resultado);
                        await db.StringSetAsync(cacheKey, serialized, timeout);
                        if (EmitsDebugTrace) Trace.TraceInformation("CacheManager -> Drilling {0} in {1:N0}ms", cacheKey, (DateTime.Now - driller_start).TotalMilliseconds);
                        return resultado;
                    }

                    return await Read<T>(maybe);
                }
                else
                {
                    // Try first to retrieve from local cache
                    if (maybe.HasValue)
                    {
                        var local = localCache[(string)maybe];
                        if (local != null)
                            return (T)local;

                        maybe = await db.StringGetAsync((string)maybe);
                    }

                    if (!maybe.HasValue)
                    {
                        // Let's drill and write
                        var driller_start = DateTime.Now;
                        var resultado = drilled.Value;
                        var uniqueKey = Guid.NewGuid().ToString();
                        await db.StringSetAsync(cacheKey, uniqueKey, timeout);
                        var serialized = await Write(resultado);
                        await db.StringSetAsync(uniqueKey, serialized, timeout);
                        localCache.Add(uniqueKey, resultado, new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddTicks(timeout.Ticks) });
                        if (EmitsDebugTrace) Trace.TraceInformation("CacheManager -> Drilling {0} in {1:N0}ms", cacheKey, (DateTime.Now - driller_start).TotalMilliseconds);
                        return resultado;
                    }
                    return await Read<T>(maybe);
                }
            }
            catch (Exception ex)
            {
                // Redis's down or its value can't be read: the driller gives the value instead
                if (EmitsDebugTrace) Trace.TraceInformation("CacheManager -> Error retrieving cached value! Drilling: {0}", ex);
                return drilled.Value;
            }
        }

        /// <summary>
        /// Calls GetOrDrill with the default short retention time
        /// </summary>
        /// <typeparam name="T">Return type: either marked Serializble or with Datacontracts, with no parameterless constructor
        /// restrictions</typeparam>
        /// <param name="driller">Function to call if the value is not yet cached</param>
        /// <param name="timeout">Not used: the default short retention time applies</param>
        /// <param name="key">First cache key the leading the composition: will be joined with other keys</param>
        /// <param name="keys">Additional cache keys, use this to compose a key that is unique enough in its execution context</param>
        public static T GetOrDrillShort<T>(Func<T> driller, TimeSpan timeout, string key, params string[] keys) => Task.Run(() => GetOrDrillShortAsync(driller, timeout, key, keys)).Result;

        /// <summary>
        /// Calls GetOrDrill with the default short retention time
        /// </summary>
        /// <typeparam name="T">Return type: either marked Serializble or with Datacontracts, with no parameterless constructor
        /// restrictions</typeparam>
        /// <param name="driller">Function to call if the value is not yet cached</param>
        /// <param name="timeout">Not used: the default short retention time applies</param>
        /// <param name="key">First cache key the leading the composition: will be joined with other keys</param>
        /// <param name="keys">Additional cache keys, use this to compose a key that is unique enough in its execution context</param>
        public static async Task<T> GetOrDrillShortAsync<T>(Func<T> driller, TimeSpan timeout, string key, params string[] keys) => await GetOrDrillAsync(driller, TimeSpan.FromMinutes(ShortRetentionMinutes), key, keys);

        /// <summary>
        /// Calls GetOrDrill with the default long retention time
        /// </summary>
        /// <typeparam name="T">Return type: either marked Serializble or with Datacontracts, with no parameterless constructor
        /// restrictions</typeparam>
        /// <param name="driller">Function to call if the value is not yet cached</param>
        /// <param name="timeout">Not used: the default long retention time applies</param>
        /// <param name="key">First cache key the leading the composition: will be joined with other keys</param>
        /// <param name="keys">Additional cache keys, use this to compose a key that is unique enough in its execution context</param>
        public static T GetOrDrillLong<T>(Func<T> driller, TimeSpan timeout, string key, params string[] keys) => Task.Run(() => GetOrDrillLongAsync(driller, timeout, key, keys)).Result;

        /// <summary>
        /// Calls GetOrDrill with the default long retention time
        /// </summary>
        /// <typeparam name="T">Return type: either marked Serializble or with Datacontracts, with no parameterless constructor
        /// restrictions</typeparam>
        /// <param name="driller">Function to call if the value is not yet cached</param>
        /// <param name="timeout">Not used: the default long retention time applies</param>
        /// <param name="key">First cache key the leading the composition: will be joined with other keys</param>
        /// <param name="keys">Additional cache keys, use this to compose a key that is unique enough in its execution context</param>
        public static async Task<T> GetOrDrillLongAsync<T>(Func<T> driller, TimeSpan timeout, string key, params string[] keys) => await GetOrDrillAsync(driller, TimeSpan.FromMinutes(LongRetentionMinutes), key, keys);

        #region Helpers

        private static readonly MemoryCache localCache = new MemoryCache("redis-local");

        private static readonly BinaryFormatter formatter = new BinaryFormatter();

        private static Task<byte[]> Write<T>(T arg) => Task.Factory.StartNew(() =>
        {
            // Strings are stored as they are, matching the shortcut in Read
            if (typeof(T).Equals(typeof(string))) return Encoding.UTF8.GetBytes((string)(object)arg ?? string.Empty);
            if (typeof(T).GetCustomAttributes(typeof(SerializableAttribute), true).Any())
                using (var msSer = new MemoryStream())
                {
                    using (var gZip = !EnableGZipDeflate ? (Stream)msSer : new GZipStream(msSer, CompressionLevel.Fastest))
                    {
                        // CLR serializable object, use native serializer
                        formatter.Serialize(gZip, arg);
                    }
                    return msSer.ToArray();
                }
            using (var msSer = new MemoryStream())
            {
                using (var gZip = !EnableGZipDeflate ? (Stream)msSer : new GZipStream(msSer, CompressionLevel.Fastest))
                {
                    // Custom serialization, use DataContractSerializer
                    new DataContractSerializer(typeof(T)).WriteObject(gZip, arg);
                }
                return msSer.ToArray();
            }
        }, TaskCreationOptions.PreferFairness);

        private static Task<T> Read<T>(RedisValue value) => Task.Factory.StartNew(() =>
        {
            if (typeof(T).Equals(typeof(string))) return (T)(object)(string)value;
            using (var msSer = new MemoryStream(value))
            using (var gZip = !EnableGZipDeflate ? (Stream)msSer : new GZipStream(msSer, CompressionMode.Decompress))
            {
                if (typeof(T).GetCustomAttributes(typeof(SerializableAttribute), true).Any())
                    return (T)new BinaryFormatter { Binder = new ExpectedTypesBinder(typeof(T)) }.Deserialize(gZip);
                else
                    return (T)new DataContractSerializer(typeof(T)).ReadObject(gZip);
            }
        }, TaskCreationOptions.PreferFairness);

        /// <summary>
        /// Lets the formatter make only the types that T itself can hold: T, its base types, and the
        /// types of their serialized fields, array elements and generic arguments, in turn. Bytes
        /// naming any other type, which another party with access to Redis may have written, are
        /// refused before that type is made.
        /// </summary>
        private sealed class ExpectedTypesBinder : SerializationBinder
        {
            private readonly HashSet<Type> expected = new HashSet<Type>();

            public ExpectedTypesBinder(Type type) { Add(type); }

            private void Add(Type type)
            {
                if (type == null || !expected.Add(type)) return;
                if (type.HasElementType) Add(type.GetElementType());
                foreach (var argument in type.GetGenericArguments()) Add(argument);
                Add(type.BaseType);
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized) Add(field.FieldType);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = expected.FirstOrDefault(t => t.FullName == typeName && t.Assembly.FullName == assemblyName);
                if (type == null) throw new SerializationException(string.Format("CacheManager -> {0} is not a type the cached value can hold", typeName));
                return type;
            }
        }

        #endregion Helpers
    }
}
