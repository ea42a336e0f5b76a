// Stand-in for the maker's Axis.Vapix device API: a protocol error raised with a cause and no HTTP status.
namespace Axis.Vapix
{
    using System;
    using System.Net;

    public partial class VapixProtocolException
    {
        public VapixProtocolException(string message, Exception innerException)
            : this(message, HttpStatusCode.BadRequest, innerException)
        {
        }
    }
}
