/*
 * Declares a try-style read of the selected device's serial number.
 */
namespace CameraCompanion.Configuration
{
    public interface IDeviceSelectionService
    {
        bool TryGet(out string serialNumber);
    }
}
