// Stand-in for the maker's Axis.MediaStreaming library: the errors a media session reports.
namespace Axis.MediaStreaming
{
    using System;
    using System.Globalization;

    public partial class MediaException : Exception
    {
        public MediaException(string message)
            : base(message)
        {
        }

        public MediaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public MediaException(Exception innerException, string message)
            : base(message, innerException)
        {
        }

        public MediaException(Exception innerException, string format, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, format, args), innerException)
        {
        }
    }

    /// <summary>The media server could not be reached (the inner exception tells why).</summary>
    public class ContactException : MediaException
    {
        public ContactException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>The media server refused the credentials.</summary>
    public class UnauthorizedMediaAccessException : MediaException
    {
        public UnauthorizedMediaAccessException(string message)
            : base(message)
        {
        }
    }
}
