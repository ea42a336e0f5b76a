using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites.Models;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.SecurityModeService"/> that its callers use.
    /// </summary>
    public interface ISecurityModeService
    {
        Task<SecurityModeInfo> GetSecurityModeInfoAsync(string address, uint httpPort, uint httpsPort, CancellationToken ct);

        SecurityModeInfo CreateSecurityModeInfo(uint httpPort, HttpsConfiguration httpsConfiguration);

        SecurityModeInfo CreateSecurityModeInfoForLogin(DiscoveredDevice discoveredDevice);

        SecurityModeInfo GetRemoteCameraSecurityModeInfo(uint? httpPort = null, uint? httpsPort = null);

        SecurityModeInfo GetNvrSecurityModeInfo(int httpPort);
    }
}
