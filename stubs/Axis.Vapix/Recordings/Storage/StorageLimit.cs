// Stand-in for the maker's Axis.Vapix recording storage API: the recording limit of one disk (storage id) and its use.
namespace Axis.Vapix.Recordings.Storage
{
    public class StorageLimit
    {
        public StorageLimit(string diskId, long size, long usedSize)
        {
            DiskId = diskId;
            Size = size;
            UsedSize = usedSize;
        }

        public string DiskId { get; }

        public long Size { get; }

        public long UsedSize { get; }
    }
}
