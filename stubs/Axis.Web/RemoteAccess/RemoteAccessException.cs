// Stand-in for the maker's Axis.RemoteAccess library: the error its remote access clients raise.
using System;

namespace Axis.RemoteAccess
{
    public class RemoteAccessException : Exception
    {
        public RemoteAccessException(string message) : base(message)
        {
        }

        public RemoteAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
