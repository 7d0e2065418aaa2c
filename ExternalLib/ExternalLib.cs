/*
 * Two classes record the application domain that built them: the serializable one is copied across
 * domain boundaries, while the MarshalByRefObject one stays put and is reached through a proxy.
 */
using System;

namespace ExternalLib
{
    [Serializable]
    public sealed class MarshalledByValueClass
    {
        public MarshalledByValueClass()
        {
            // Set at construction, so a copy deserialized in another domain still reports the
            // domain that created it.
            this.DomainName = AppDomain.CurrentDomain.FriendlyName;
        }
        public String DomainName { get; set; }
    }

    public sealed class MarhalledByReferenceClass : MarshalByRefObject
    {
        public MarhalledByReferenceClass()
        {
            // Other domains read this value through the proxy, so it names the domain where the
            // object lives.
            this.DomainName = AppDomain.CurrentDomain.FriendlyName;
        }
        public String DomainName { get; set; }
    }
}
