using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Private.ExternalDeviceLinkUpdater"/> that its callers use.
    /// </summary>
    public interface IExternalDeviceLinkUpdater
    {
        void UpdateCameraLink(string serialNumber, IExternalDeviceInfo externalDeviceInfo);

        Task RemoveTunnelInfoFromCacheAsync(string serialNumber);

        Task RemoveAllExternalDeviceInfoAsync(string serialNumber);
    }
}
