// Stand-in for the maker's Axis.MediaStreaming library: the media server did not answer at all.
namespace Axis.MediaStreaming
{
    using System;

    public class NoContactException : MediaException
    {
        public NoContactException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
