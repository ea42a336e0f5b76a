/*
 * Exception type for configuration sheet failures that takes an optional message and inner
 * exception, and keeps the protected serialization constructor a [Serializable] exception needs to
 * be rebuilt.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    [Serializable]
    internal class ConfigurationSheetException : Exception
    {
        public ConfigurationSheetException(string message = null, Exception innerException = null) : base(message, innerException)
        {
        }

        protected ConfigurationSheetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
