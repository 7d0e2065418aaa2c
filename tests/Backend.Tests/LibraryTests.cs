/*
 * Exercises CacheManager.GetOrDrill and its short and long variants against the local Redis, then
 * three extension methods: SplitTo, TakeAround and TakeArgument. Each cache test uses a fresh GUID
 * key, so it never meets another test's entry. EnableLocalCache and EnableGZipDeflate are static
 * switches, so each test's flips are undone before the next test runs. The helper types play a
 * caller's data, a foreign serialized type, a UI thread that never runs posted work, and a second
 * AppDomain with its own CacheManager state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using ELNENIX.CacheManager.Redis;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using StackExchange.Redis;

namespace Backend.Tests
{
    /// <summary>The local Redis, which .ci/run starts.</summary>
    static class Redis
    {
        public const string ConnectionString = "localhost:6379";
        /// <summary>
        /// Connected once, when the class is first used. Tests use it to read or plant raw values
        /// under a key without going through CacheManager.
        /// </summary>
        public static readonly IDatabase Database = ConnectionMultiplexer.Connect(ConnectionString).GetDatabase();
    }

    [Serializable]
    public class SerializablePoint
    {
        public int X;
        public int Y;
    }

    /// <summary>A serializable type that another party may store under a point's key.</summary>
    [Serializable]
    public class OtherType
    {
        /// <summary>
        /// Static so that a test can see whether deserializing this type ever began. The
        /// OnDeserializing hook sets it before any field is read.
        /// </summary>
        public static bool Made;

        [OnDeserializing]
        void Making(StreamingContext context) { Made = true; }
    }

    /// <summary>A single UI thread's context while that thread waits: nothing posted to it runs.</summary>
    class WaitingThreadContext : SynchronizationContext
    {
        /// <summary>
        /// Dropping every callback mimics a thread that is blocked in a wait. Anything that resumes
        /// on the captured context never runs, so a call that needs it would hang.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) { }
    }

    [DataContract]
    public class ContractTag
    {
        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>
    /// A second process sharing the same Redis: an AppDomain of its own has its own CacheManager
    /// and so an empty local cache.
    /// </summary>
    public class OtherProcess : MarshalByRefObject
    {
        /// <summary>
        /// This runs in the other AppDomain, so these static settings and the local cache belong to
        /// that domain only. The driller gives Y = -1, so a result of 4 proves the value was read
        /// from Redis.
        /// </summary>
        public int GetY(string key)
        {
            CacheManager.RedisConnectionString = Redis.ConnectionString;
            CacheManager.EnableLocalCache = true;
            return CacheManager.GetOrDrill(() => new SerializablePoint { Y = -1 }, TimeSpan.FromMinutes(1), key).Y;
        }
    }

    [TestClass]
    public class CacheManagerTests
    {
        /// <summary>
        /// Snapshot of the static switches taken before each test and put back after it.
        /// </summary>
        bool localCache, gZipDeflate;

        [ClassInitialize]
        public static void Connect(TestContext context)
        {
            CacheManager.RedisConnectionString = Redis.ConnectionString;
        }

        [TestInitialize]
        public void Remember()
        {
            localCache = CacheManager.EnableLocalCache;
            gZipDeflate = CacheManager.EnableGZipDeflate;
        }

        [TestCleanup]
        public void Restore()
        {
            CacheManager.EnableLocalCache = localCache;
            CacheManager.EnableGZipDeflate = gZipDeflate;
        }

        /// <summary>
        /// A new GUID per call, so no test finds a value left by an earlier run.
        /// </summary>
        static string NewKey() => "tests|" + Guid.NewGuid();

        /// <summary>Calls GetOrDrill twice for one key; the driller must run only the first time.</summary>
        static T[] GetTwice<T>(string key, T value)
        {
            // The closure counter would reach 2 if the second call also drilled, and the assertion
            // below would then fail.
            var drills = 0;
            Func<T> driller = () => { drills++; return value; };
            var values = new[] { CacheManager.GetOrDrill(driller, TimeSpan.FromMinutes(1), key), CacheManager.GetOrDrill(driller, TimeSpan.FromMinutes(1), key) };
            Assert.AreEqual(1, drills);
            return values;
        }

        [TestMethod]
        public void DrillsOnceThenServesTheRedisCopy()
        {
            Assert.AreEqual("cached text", GetTwice(NewKey(), "cached text")[1]);

            var points = GetTwice(NewKey(), new SerializablePoint { X = 3, Y = 4 });
            // Distinct instances show that the second value came back through serialization rather
            // than as the drilled object.
            Assert.AreNotSame(points[0], points[1]);
            Assert.AreEqual(3, points[1].X);
            Assert.AreEqual(4, points[1].Y);

            // A [DataContract] type, unlike the [Serializable] one, checks the other serialization
            // path.
            Assert.AreEqual("tag", GetTwice(NewKey(), new ContractTag { Name = "tag" })[1].Name);
        }

        [TestMethod]
        public void LocalCacheServesItsOwnInstanceAndAnotherProcessTheRedisCopy()
        {
            CacheManager.EnableLocalCache = true;
            var key = NewKey();

            var points = GetTwice(key, new SerializablePoint { Y = 4 });
            // With the local cache on, the second call returns the very object the first call
            // drilled.
            Assert.AreSame(points[0], points[1]);

            // A new domain loads the test assembly afresh, with its own statics and an empty local
            // cache, so it can only find the value in Redis.
            var domain = AppDomain.CreateDomain("OtherProcess", null, AppDomain.CurrentDomain.SetupInformation);
            var other = (OtherProcess)domain.CreateInstanceAndUnwrap(typeof(OtherProcess).Assembly.FullName, typeof(OtherProcess).FullName);
            Assert.AreEqual(4, other.GetY(key));
        }

        [TestMethod]
        public void GZipDeflateStoresCompressedAndReadsBack()
        {
            CacheManager.EnableGZipDeflate = true;
            var key = NewKey();

            Assert.AreEqual(4, GetTwice(key, new SerializablePoint { Y = 4 })[1].Y);
            var stored = (byte[])Redis.Database.StringGet(key);
            // 0x1f 0x8b is the fixed two-byte header that opens a gzip stream, so the stored bytes
            // are compressed.
            CollectionAssert.AreEqual(new byte[] { 0x1f, 0x8b }, stored.Take(2).ToArray());

            Assert.AreEqual("tag", GetTwice(NewKey(), new ContractTag { Name = "tag" })[1].Name);
        }

        [TestMethod]
        public void ShortAndLongKeepTheirRetentionNotTheGivenTimeout()
        {
            string shortKey = NewKey(), longKey = NewKey();
            // The one-second timeouts are meant to be ignored. The TTLs checked below must match
            // the fixed short and long retentions.
            CacheManager.GetOrDrillShort(() => "short", TimeSpan.FromSeconds(1), shortKey);
            CacheManager.GetOrDrillLong(() => "long", TimeSpan.FromSeconds(1), longKey);

            // The 5-second tolerance covers the time between the write and this TTL read.
            Assert.AreEqual(CacheManager.ShortRetentionMinutes * 60, Redis.Database.KeyTimeToLive(shortKey).Value.TotalSeconds, 5);
            Assert.AreEqual(CacheManager.LongRetentionMinutes * 60, Redis.Database.KeyTimeToLive(longKey).Value.TotalSeconds, 5);
        }

        [TestMethod]
        public void CacheErrorsFallBackToTheDrillerAndTheDrillersOwnErrorReachesTheCaller()
        {
            var key = NewKey();
            // Three bytes that are not a serialized value. Reading them fails inside the cache,
            // and the call must drill instead of throwing.
            Redis.Database.StringSet(key, new byte[] { 1, 2, 3 });
            Assert.AreEqual(4, CacheManager.GetOrDrill(() => new SerializablePoint { Y = 4 }, TimeSpan.FromMinutes(1), key).Y);

            var drills = 0;
            // The driller's own failure reaches the caller wrapped in an AggregateException.
            // drills == 1 shows it was not retried.
            var error = Assert.ThrowsException<AggregateException>(() => CacheManager.GetOrDrill<string>(() => { drills++; throw new InvalidOperationException("no data"); }, TimeSpan.FromMinutes(1), NewKey()));
            Assert.AreEqual("no data", error.InnerException.Message);
            Assert.AreEqual(1, drills);

            // abortConnect=false keeps the connection from throwing up front, and the short
            // timeouts make Redis calls give up quickly. The drilled value must still come back.
            CacheManager.RedisConnectionString = "127.0.0.1:1,abortConnect=false,connectTimeout=200,asyncTimeout=500";
            try
            {
                Assert.AreEqual("drilled", CacheManager.GetOrDrill(() => "drilled", TimeSpan.FromMinutes(1), NewKey()));
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave later tests on this
                // endpoint.
                CacheManager.RedisConnectionString = Redis.ConnectionString;
            }
        }

        [TestMethod]
        public void BytesOfAnotherTypeAreNotDeserialized()
        {
            var key = NewKey();
            using (var bytes = new MemoryStream())
            {
                // Plants a properly serialized value of another type under the point's key.
                new BinaryFormatter().Serialize(bytes, new OtherType());
                Redis.Database.StringSet(key, bytes.ToArray());
            }
            // Reset after serializing, so only a deserialization during the call below can set it.
            OtherType.Made = false;

            Assert.AreEqual(4, CacheManager.GetOrDrill(() => new SerializablePoint { Y = 4 }, TimeSpan.FromMinutes(1), key).Y);
            // Made stays false only if the bytes were rejected before any OtherType was
            // deserialized, with the driller supplying the 4.
            Assert.IsFalse(OtherType.Made);
        }

        [TestMethod]
        public void SynchronousCallFromAWaitingUiThreadReturns()
        {
            string value = null;
            var ui = new Thread(() =>
            {
                // Installed before the call, so every continuation posted back to this thread is
                // dropped. A GetOrDrill that waits on one never returns, and Join times out.
                SynchronizationContext.SetSynchronizationContext(new WaitingThreadContext());
                value = CacheManager.GetOrDrill(() => "drilled", TimeSpan.FromMinutes(1), NewKey());
            }) { IsBackground = true };
            ui.Start();

            Assert.IsTrue(ui.Join(10000));
            Assert.AreEqual("drilled", value);
        }
    }

    [TestClass]
    public class LinqExtensionsTests
    {
        [TestMethod]
        public void SplitToEndsOnAShortPageAndGivesNoneForAnEmptyList()
        {
            // 10 items in pages of 4 give [1..4], [5..8] and [9,10]. That is lengths 4, 4 and 2,
            // and together they equal the input.
            var pages = Enumerable.Range(1, 10).SplitTo(4).Select(p => p.ToArray()).ToArray();

            CollectionAssert.AreEqual(new[] { 4, 4, 2 }, pages.Select(p => p.Length).ToArray());
            CollectionAssert.AreEqual(Enumerable.Range(1, 10).ToArray(), pages.SelectMany(p => p).ToArray());
            // An empty source gives no pages at all, not one empty page.
            Assert.AreEqual(0, new int[0].SplitTo(4).Count());
        }

        [TestMethod]
        public void TakeAroundClipsAtBothEndsAndGivesNothingForAnAbsentItem()
        {
            var list = new List<string> { "a", "b", "c", "d", "e" };

            // Clipping at the ends: "a" has nothing before it, so it yields itself and the two
            // after. "e" yields the two before and itself.
            CollectionAssert.AreEqual(new[] { "a", "b", "c" }, list.TakeAround("a", 2).ToArray());
            CollectionAssert.AreEqual(new[] { "c", "d", "e" }, list.TakeAround("e", 2).ToArray());
            Assert.AreEqual(0, list.TakeAround("z", 2).Count());
        }

        [TestMethod]
        public void TakeArgumentReadsASwitchValueUpToTheNextSwitch()
        {
            // The quoted value spans two entries. TakeArgument joins them with a space and drops
            // the quotes.
            var args = new[] { "-name", "\"John", "Smith\"", "-v", "-out", "file" };

            Assert.AreEqual("John Smith", args.TakeArgument("name"));
            // The switch name matches with or without its leading hyphen.
            Assert.AreEqual("John Smith", args.TakeArgument("-name"));
            Assert.AreEqual("file", args.TakeArgument("out"));
            // A switch followed directly by another switch gives "". A switch at the very end
            // gives null, and so does an absent one.
            Assert.AreEqual("", args.TakeArgument("v"));
            Assert.IsNull(new[] { "-v" }.TakeArgument("v"));
            Assert.IsNull(args.TakeArgument("missing"));

            var hyphenated = new[] { "-date", "2015-01-01", "-offset", "-5", "-path", "my-file.txt", "-v" };
            Assert.AreEqual("2015-01-01", hyphenated.TakeArgument("date"));
            // "-5" is read as a value, not a switch, while "-offset" and "-path" still count as
            // switches.
            Assert.AreEqual("-5", hyphenated.TakeArgument("offset"));
            Assert.AreEqual("my-file.txt", hyphenated.TakeArgument("path"));
        }
    }
}
