// Stand-in for the maker's Axis.Web.Net.DownloadTaskProgress: one progress report of a file download.
namespace Axis.Web.Net
{
    public class DownloadTaskProgress
    {
        public DownloadTaskProgress(long bytesReceived, long totalBytes)
        {
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public long BytesReceived { get; }

        public long TotalBytes { get; }
    }
}
