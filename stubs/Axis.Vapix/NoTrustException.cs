// Stand-in for the maker's Axis.Vapix device API: the device's HTTPS certificate is not trusted.
namespace Axis.Vapix
{
    using System;

    public class NoTrustException : VapixException
    {
        public NoTrustException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
