namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// A NAS volume with its free and current size (-1 when the NAS does not tell).
    /// </summary>
    internal class VolumeInfo
    {
        public VolumeInfo(string volumeId, int freeSize, int currentSize)
        {
            VolumeId = volumeId;
            FreeSize = freeSize;
            CurrentSize = currentSize;
        }

        public string VolumeId { get; }

        public int FreeSize { get; }

        public int CurrentSize { get; }
    }
}
