/*
 * Declares cache refreshing for non-camera devices: a pending-work check, a bulk refresh, and a
 * refresh by serial number.
 */
using System.Threading.Tasks;

namespace CameraCompanion.NonCameraDevices
{
    public interface INonCamerasCacheRefresher
    {
        bool HasDevicesToRefresh();

        Task RefreshValidDevicesAsync();

        Task RefreshAsync(string serialNumber);
    }
}
