namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// The order in which the storage selector plugins run during setup: lower values first, and a
    /// camera given storage by one is not offered to the later ones.
    /// </summary>
    public enum StorageTypePriority
    {
        AlreadyInstalled,
        InheritStorage,
        Nvr,
        SdCard
    }
}
