// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: why a job failed.
namespace Axis.Bits
{
    using System;

    public class BitsError
    {
        public BitsError(Exception exception)
        {
            Description = exception.Message;
            Exception = exception;
        }

        public string Description { get; }

        public Exception Exception { get; }

        public override string ToString() => Description;
    }
}
