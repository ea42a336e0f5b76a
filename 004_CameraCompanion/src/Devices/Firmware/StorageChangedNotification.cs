/*
 * Carries a device together with the storage just selected for it; neither value is checked for
 * null.
 */
namespace CameraCompanion.Devices.Firmware
{
    using CameraCompanion.Devices.Storage;

    public class StorageChangedNotification
    {
        public StorageChangedNotification(Device device, IStorage selectedStorage)
        {
            Device = device;
            SelectedStorage = selectedStorage;
        }

        public Device Device { get; }
        public IStorage SelectedStorage { get; }
    }
}
