/*
 * Cache contract for NVR information, looked up by camera serial, by NVR serial, or as all
 * accessible NVRs in the site. Entries are refreshed or removed per camera, and Remove is the only
 * synchronous member.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrInfoCache
    {
        Task<NvrInfoBase> GetNvrInfoByCameraSerialAsync(string cameraSerialNumber);

        Task<AccessibleDeviceNvrInfo> GetAccessibleNvrByNvrSerialAsync(string nvrSerialNumber);

        Task<IReadOnlyCollection<AccessibleDeviceNvrInfo>> GetAllAccessibleDeviceNvrInSiteAsync();

        Task RefreshAsync(Camera camera);

        void Remove(Camera camera);
    }
}
