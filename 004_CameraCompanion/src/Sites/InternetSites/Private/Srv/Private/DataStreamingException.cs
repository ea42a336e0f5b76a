using System;
using System.Runtime.Serialization; // required for exception serialization
using System.Security.Permissions;
using System.Globalization;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    /// <summary>
    /// Used for failures while data is streamed. The serialization constructor must stay so the
    /// exception can cross serialization boundaries.
    /// </summary>
    [Serializable()]
    internal class DataStreamingException : Exception
    {
        public DataStreamingException()
        {
        }

        public DataStreamingException(string message)
            : base(message)
        {
        }

        public DataStreamingException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// The message is a format string; args are put in with the invariant culture so the text
        /// does not depend on the user's locale.
        /// </summary>
        public DataStreamingException(Exception innerException, string message, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, message, args), innerException)
        {
            
        }
        // Needed for the exception serialization.
        // A constructor is needed for serialization when an 
        // exception propagates from a remoting server to the client.  
        protected DataStreamingException(SerializationInfo info, StreamingContext context) :
            base(info, context) { }
    }
}
