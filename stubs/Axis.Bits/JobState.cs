// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: the states of a transfer job.
namespace Axis.Bits
{
    public enum JobState
    {
        Queued,
        Connecting,
        Transferring,
        Suspended,
        Error,
        TransientError,
        Transferred,
        Acknowledged,
        Cancelled,
    }
}
