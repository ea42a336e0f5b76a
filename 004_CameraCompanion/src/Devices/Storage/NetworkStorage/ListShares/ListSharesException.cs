/*
 * Base exception for failures while listing network shares. Both constructor arguments are
 * optional, and the protected constructor lets this [Serializable] type be rebuilt from serialized
 * data.
 */
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares
{
    [Serializable]
    public class ListSharesException : Exception
    {
        public ListSharesException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected ListSharesException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
