namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Storage a camera records to during setup: the disk the recording rules point at.
    /// </summary>
    public abstract class UsableStorageInformation : IStorageInformation
    {
        public abstract string DiskId { get; }

        public abstract string StoragePresentationText { get; }
    }
}
