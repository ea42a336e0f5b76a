// Stand-in for the maker's Axis.Vapix library: a host name that could not be resolved.
using System;

namespace Axis.Vapix.Common.Net
{
    [Serializable]
    public class DnsAddressResolveException : Exception
    {
        public DnsAddressResolveException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
