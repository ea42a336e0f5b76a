/*
 * Wraps a media failure raised while building a camera's metadata stream.
 */
using System;

namespace CameraCompanion.Media.Metadata.Private
{
    internal class FilterThreadCreationException : Exception
    {
        public FilterThreadCreationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
