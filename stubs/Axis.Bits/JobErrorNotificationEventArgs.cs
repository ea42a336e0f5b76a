// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: arguments of the JobError event.
namespace Axis.Bits
{
    using System;

    public class JobErrorNotificationEventArgs : EventArgs
    {
        public JobErrorNotificationEventArgs(BitsError error)
        {
            Error = error;
        }

        public BitsError Error { get; }
    }
}
