/*
 * Publishes a collection change action for a device serial number.
 */
namespace CameraCompanion.Devices.CollectionChanges
{
    public interface IDeviceCollectionChangePublisher
    {
        void Notify(string serialNumber, DeviceCollectionChangeAction action);
    }
}
