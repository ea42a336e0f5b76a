namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Storage the camera already has configured; setup leaves it as it is, so it has no disk to install.
    /// </summary>
    internal class AlreadyInstalledStorageInformation : IStorageInformation
    {
        public virtual string StoragePresentationText => string.Empty;
    }
}
