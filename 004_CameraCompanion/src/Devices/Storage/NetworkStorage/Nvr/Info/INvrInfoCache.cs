/*
 * Declares asynchronous NVR information lookups by camera or NVR serial number, a list of the
 * site's accessible NVRs, and refresh and removal for one camera.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public interface INvrInfoCache
    {
        Task<NvrInfoBase> GetNvrInfoByCameraSerialAsync(string cameraSerialNumber);

        Task<AccessibleDeviceNvrInfo> GetAccessibleNvrByNvrSerialAsync(string nvrSerialNumber);

        Task<IReadOnlyCollection<AccessibleDeviceNvrInfo>> GetAllAccessibleDeviceNvrInSiteAsync();

        Task RefreshAsync(Camera camera);

        Task RemoveAsync(Camera camera);
    }
}
