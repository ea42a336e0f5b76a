// Stand-in for the maker's Axis.Vapix device API: the device could not be reached.
namespace Axis.Vapix
{
    using System;

    public class NoContactException : VapixException
    {
        public NoContactException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
