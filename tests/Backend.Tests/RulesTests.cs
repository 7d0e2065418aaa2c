/*
 * Checks the behaviour that the programs' public classes promise, with one test per rule. Drain
 * and AssertRaised are shared helpers. Drain reads a partition's enumerator into a list so that
 * chunk contents can be compared. AssertRaised blocks until a view model raises PropertyChanged
 * for a given property, or until a time limit runs out. The remaining tests cover event
 * unsubscription, invoice VAT arithmetic and marshalling across AppDomains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using ConsoleApplication5;
using EntityFrameworkWorkbanch.Data;
using ExternalLib;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Partitions;
using ProfilingWorkbanch;
using WpfApplication1;

namespace Backend.Tests
{
    /// <summary>
    /// The rules the programs rest on, through their public classes.
    /// </summary>
    [TestClass]
    public class RulesTests
    {
        /// <summary>
        /// Calls MoveNext until it returns false and collects each Current in order, so an empty
        /// partition yields an empty list.
        /// </summary>
        static List<int> Drain(IEnumerator<int> partition)
        {
            var items = new List<int>();
            while (partition.MoveNext()) items.Add(partition.Current);
            return items;
        }

        [TestMethod]
        public void ChunkPartitionsHoldEveryItemOnceAndTheLastTakesTheRemainder()
        {
            // Eleven items over three partitions gives chunks of 11 / 3 = 3, and the last
            // partition also takes the remaining 2, for 5.
            var partitions = new MyChunkPartitioner(Enumerable.Range(1, 11)).GetPartitions(3).Select(Drain).ToArray();

            CollectionAssert.AreEqual(new[] { 3, 3, 5 }, partitions.Select(p => p.Count).ToArray());
            // The partitions joined in order must equal 1 to 11, so no item is lost, repeated or
            // reordered.
            CollectionAssert.AreEqual(Enumerable.Range(1, 11).ToArray(), partitions.SelectMany(p => p).ToArray());
        }

        [TestMethod]
        public void RemovedCompletionHandlerIsNotCalled()
        {
            var instance = new SimpleAsyncClass();
            var kept = new ManualResetEventSlim();
            var removedCalled = false;
            EventHandler<int> removed = (s, e) => removedCalled = true;

            // The handler that gets removed is added first and a second handler stays subscribed,
            // so the test checks removal from a list of several handlers.
            instance.ProcessSomethingCompleted += removed;
            instance.ProcessSomethingCompleted += (s, e) => kept.Set();
            instance.ProcessSomethingCompleted -= removed;
            instance.ProcessSomethingAsync();

            // The removed handler is only checked after the kept handler has fired, with a
            // 10-second limit.
            Assert.IsTrue(kept.Wait(10000));
            Assert.IsFalse(removedCalled);
        }

        /// <summary>Waits for the view model to raise PropertyChanged for the named property.</summary>
        static void AssertRaised(INotifyPropertyChanged viewModel, string property, int seconds)
        {
            var raised = new ManualResetEventSlim();
            // The handler is attached after construction, so the view model must raise the event
            // later and not inside its constructor.
            viewModel.PropertyChanged += (s, e) => { if (e.PropertyName == property) raised.Set(); };
            Assert.IsTrue(raised.Wait(seconds * 1000), "No PropertyChanged for " + property);
        }

        [TestMethod]
        public void SimpleViewModelSetsTextAfterThreeSeconds()
        {
            var viewModel = new SimpleViewModel();
            AssertRaised(viewModel, "Text", 10);
            Assert.AreEqual("HI", viewModel.Text);
        }

        [TestMethod]
        public void MainViewModelPublishesTheThousandGeneratedItems()
        {
            var viewModel = new MainViewModel();
            AssertRaised(viewModel, "SimpleModelCollection", 120);
            // Expects the names "ITEM #1" to "ITEM #1000" in this order.
            CollectionAssert.AreEqual(Enumerable.Range(1, 1000).Select(i => "ITEM #" + i).ToArray(),
                viewModel.SimpleModelCollection.Select(m => m.Name).ToArray());
        }

        [TestMethod]
        public void InvoiceAmountsAddVatAsAFactorOverTheLoadedElements()
        {
            var invoice = new Invoice();
            // An invoice with no elements must total zero.
            Assert.AreEqual(0, invoice.BaseAmount);
            Assert.AreEqual(0, invoice.TotalAmount);

            invoice.InvoiceElement.Add(new InvoiceElement { Amount = 3, UnitPrice = 10, VatMultiplier = 1.2 });
            invoice.InvoiceElement.Add(new InvoiceElement { Amount = 2, UnitPrice = 5, VatMultiplier = 1.08 });

            // 3 × 10 = 30 base and 30 × 1.2 = 36 total. The second element gives 10 and 10.8, so
            // the invoice sums to 40 and 46.8. The tolerance of 1e-9 absorbs floating-point error.
            Assert.AreEqual(30, invoice.InvoiceElement.First().BaseAmount, 1e-9);
            Assert.AreEqual(36, invoice.InvoiceElement.First().TotalAmount, 1e-9);
            Assert.AreEqual(40, invoice.BaseAmount, 1e-9);
            Assert.AreEqual(46.8, invoice.TotalAmount, 1e-9);
        }

        [TestMethod]
        public void AcrossAppDomainsByValueIsACopyAndByReferenceAProxy()
        {
            // Reusing the current setup information lets the new domain resolve the test's
            // assemblies.
            var domain = AppDomain.CreateDomain("OtherDomain", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var assembly = typeof(MarshalledByValueClass).Assembly.FullName;
                var byValue = (MarshalledByValueClass)domain.CreateInstanceAndUnwrap(assembly, typeof(MarshalledByValueClass).FullName);
                var byReference = (MarhalledByReferenceClass)domain.CreateInstanceAndUnwrap(assembly, typeof(MarhalledByReferenceClass).FullName);

                // The by-value object comes back as a real copy, while the by-reference object
                // stays in the other domain behind a transparent proxy.
                Assert.IsFalse(RemotingServices.IsTransparentProxy(byValue));
                Assert.IsTrue(RemotingServices.IsTransparentProxy(byReference));
                Assert.AreEqual("OtherDomain", byValue.DomainName);
                Assert.AreEqual("OtherDomain", byReference.DomainName);
            }
            finally
            {
                // Unloading in finally removes the domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
