// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: a failed BITS call.
namespace Axis.Bits
{
    using System;

    [Serializable]
    public class BitsException : Exception
    {
        public BitsException(string message)
            : base(message)
        {
        }

        public BitsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BitsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
