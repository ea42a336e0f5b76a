// Stand-in for the maker's Axis.Vapix library: progress of an upload to a device, in bytes.
namespace Axis.Vapix.Common.Net
{
    public class UploadProgress
    {
        public UploadProgress(long bytesSent, long totalBytes)
        {
            BytesSent = bytesSent;
            TotalBytes = totalBytes;
        }

        public long BytesSent { get; }

        public long TotalBytes { get; }
    }
}
