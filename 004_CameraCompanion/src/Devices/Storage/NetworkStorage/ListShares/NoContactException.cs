/*
 * Share-listing exception that marks a failure to reach the device. NetworkShareService catches it
 * in ListNetworkSharesAsync and then checks connectivity to decide which exception to raise.
 */
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares
{
    [Serializable]
    public class NoContactException : ListSharesException
    {
        public NoContactException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected NoContactException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
