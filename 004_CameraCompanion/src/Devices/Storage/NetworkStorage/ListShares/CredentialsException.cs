/*
 * Exception for a share-listing failure related to credentials. It adds nothing beyond its type,
 * so callers can catch it apart from other ListSharesException cases.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares
{
    [Serializable]
    public class CredentialsException : ListSharesException
    {
        public CredentialsException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected CredentialsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
