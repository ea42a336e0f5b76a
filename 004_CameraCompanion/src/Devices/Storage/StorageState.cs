/*
 * Storage health states. Unknown comes first, so it is the default value.
 */
namespace CameraCompanion.Devices.Storage
{
    public enum StorageState
    {
        Unknown,
        Disruption,
        Ok
    }
}
