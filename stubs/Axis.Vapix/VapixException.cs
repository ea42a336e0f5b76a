// Stand-in for the maker's Axis.Vapix device API: errors a device request ends with.
namespace Axis.Vapix
{
    using System;
    using System.Net;

    /// <summary>A device request failed (no contact, refused, or an error answer).</summary>
    public class VapixException : Exception
    {
        public VapixException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>The device answered, but with an error for this request.</summary>
    public partial class VapixProtocolException : VapixException
    {
        public VapixProtocolException(string message, HttpStatusCode statusCode = HttpStatusCode.BadRequest, Exception innerException = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    /// <summary>The credentials are valid but lack the rights for this request.</summary>
    public class VapixForbiddenException : VapixProtocolException
    {
        public VapixForbiddenException(string message)
            : base(message, HttpStatusCode.Forbidden)
        {
        }
    }

    /// <summary>The device did not answer in time.</summary>
    public class VapixTimeoutException : VapixException
    {
        public VapixTimeoutException(string message)
            : base(message, new WebException(message, WebExceptionStatus.Timeout))
        {
        }
    }

    /// <summary>The device refused the credentials (no protocol error: callers catch it after VapixProtocolException).</summary>
    public partial class InvalidCredentialsException : VapixException
    {
        public InvalidCredentialsException(string message)
            : base(message, null)
        {
        }
    }
}
