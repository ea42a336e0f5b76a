// Stand-in for the maker's Axis.Vapix recorder storage volume API: a volume on the recorder's disks.
namespace Axis.Vapix.Nvr.Storage.Volume
{
    public class NvrStorageVolume
    {
        public NvrStorageVolume(string storageId, int maxAge)
        {
            StorageId = storageId;
            MaxAge = maxAge;
        }

        public string StorageId { get; }

        public int MaxAge { get; set; }
    }
}
