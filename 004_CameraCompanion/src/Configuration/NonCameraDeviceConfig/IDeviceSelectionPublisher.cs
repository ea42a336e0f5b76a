/*
 * Declares publishing a device selection change by serial number.
 */
namespace CameraCompanion.Configuration.NonCameraDeviceConfig
{
    public interface IDeviceSelectionPublisher
    {
        void NotifySelectionChange(string serialNumber);
    }
}
