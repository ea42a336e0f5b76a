using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// A wizard camera whose storage is not chosen yet: the storage selector plugins run, in
    /// priority order, on the cameras that still carry it.
    /// </summary>
    public class UnconfiguredStorageInformation : IStorageInformation
    {
        public string StoragePresentationText => Resources.CameraConfiguration_NoStorageLocation;
    }
}
