/*
 * Creates a second application domain and one instance of each ExternalLib class inside it. It
 * prints the domain each object reports and whether it is a transparent proxy, then unloads the
 * domain.
 */
using System;
using System.Runtime.Remoting;
using ExternalLib;

namespace ExternalLibExample
{
    class Program
    {
        static void Main(string[] args)
        {
            AppDomain domain = AppDomain.CreateDomain("OtherDomain");
            string assembly = typeof(MarshalledByValueClass).Assembly.FullName;

            var byValue = (MarshalledByValueClass)domain.CreateInstanceAndUnwrap(assembly, typeof(MarshalledByValueClass).FullName);
            var byReference = (MarhalledByReferenceClass)domain.CreateInstanceAndUnwrap(assembly, typeof(MarhalledByReferenceClass).FullName);

            // A transparent proxy means the object stayed in the other domain and calls cross over
            // to it. False means a copy lives in this domain.
            Console.WriteLine("By value: made in {0}, proxy: {1}", byValue.DomainName, RemotingServices.IsTransparentProxy(byValue));
            Console.WriteLine("By reference: made in {0}, proxy: {1}", byReference.DomainName, RemotingServices.IsTransparentProxy(byReference));
            AppDomain.Unload(domain);
        }
    }
}
