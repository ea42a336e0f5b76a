// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: kind of transfer job.
namespace Axis.Bits
{
    public enum JobType
    {
        Download,
        Upload,
        UploadReply,
    }
}
