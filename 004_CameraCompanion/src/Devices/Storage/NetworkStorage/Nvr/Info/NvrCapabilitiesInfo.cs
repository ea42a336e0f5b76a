/*
 * Immutable holder for a recorder's device limit, storage size in megabytes and disk CGI support,
 * stored without range checks.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public class NvrCapabilitiesInfo
    {
        public NvrCapabilitiesInfo(int maxDevices, int storageCapacityInMB, bool supportsDiskCgi)
        {
            MaxDevices = maxDevices;
            StorageCapacityInMB = storageCapacityInMB;
            SupportsDiskCgi = supportsDiskCgi;
        }

        public int MaxDevices { get; }
        public int StorageCapacityInMB { get; }
        public bool SupportsDiskCgi { get; }
    }
}
