/*
 * Builds candidate connections for devices from stored settings. GetDevices lists the stored
 * cameras, one per serial number, with their tunnels. GetConnections puts the stored connection
 * first as an already completed task. For an internet site it then appends the site's connection
 * tasks. Tunnel details come from the stored NVR settings, or a fallback if the NVR is missing.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using global::Common.Extensions;

    using Cameras;

    using SecurityMode;

    using SignIn.SolmeBex.OAuth;

    using Sites;
    using Sites.InternetSites;
    using Sites.InternetSites.Models;

    internal class DeviceConnectionService : IDeviceConnectionService
    {
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ISiteService siteService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly IInternetSiteConnectionService internetSiteConnectionService;
        private readonly ISecurityModeService securityModeService;
        private readonly Nvr.INvrStoredSettingService nvrStoredSettingService;

        public DeviceConnectionService(
            ICameraListSettingService cameraListSettingService,
            ISiteService siteService,
            ITokenCredentialsService tokenCredentialsService,
            IInternetSiteSettingService internetSiteSettingService,
            IInternetSiteConnectionService internetSiteConnectionService,
            ISecurityModeService securityModeService,
            Nvr.INvrStoredSettingService nvrStoredSettingService)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.siteService = siteService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.internetSiteSettingService = internetSiteSettingService;
            this.internetSiteConnectionService = internetSiteConnectionService;
            this.securityModeService = securityModeService;
            this.nvrStoredSettingService = nvrStoredSettingService;
        }

        /// <inheritdoc />
        public IEnumerable<LoginDevice> GetDevices()
        {
            // An iterator, so the camera settings are read only when the result is enumerated, and
            // again on each enumeration. DistinctBy keeps one entry per serial number.
            foreach (var camera in this.cameraListSettingService.Cameras.DistinctBy(c => c.SerialNumber))
            {
                yield return new LoginDevice(camera.SerialNumber, camera.Tunnel);
            }
        }

        /// <inheritdoc />
        public IEnumerable<Task<LoginConnectionInfo>> GetConnections(
            string serialNumber,
            CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            var camera = this.TryGetCamera(serialNumber);
            if (camera == null)
            {
                // An unknown serial yields an empty list rather than null, so callers can
                // enumerate the result directly.
                return new List<Task<LoginConnectionInfo>>();
            }

            var securityModeInfo = this.securityModeService.CreateSecurityModeInfo(camera.Port);
            // The stored connection comes first and is already completed. Internet connections
            // that may still be running are appended after it.
            var connections = new List<Task<LoginConnectionInfo>> { Task.FromResult(this.CreateLoginConnection(camera, securityModeInfo)) };

            this.AddInternetCameraConnection(camera, connections, ct);
            return connections;
        }

        public bool TryGetPreviousDeviceConnection(string serialNumber, out DeviceConnectionInfo connection)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            connection = null;
            var camera = this.TryGetCamera(serialNumber);
            if (camera != null)
            {
                var securityModeInfo = this.securityModeService.CreateSecurityModeInfo(camera.Port);
                // Built from stored settings only. The tunnel is kept as stored, without looking
                // up the NVR's connection.
                connection = CreateDeviceConnection(camera, securityModeInfo);
            }

            return connection != null;
        }

        private StoredCamera TryGetCamera(string serialNumber)
        {
            // The first stored camera with a matching serial wins, matching the DistinctBy in
            // GetDevices.
            return this.cameraListSettingService.Cameras.FirstOrDefault(c => c.SerialNumber == serialNumber);
        }

        private void AddInternetCameraConnection(
            StoredCamera camera,
            List<Task<LoginConnectionInfo>> connections,
            CancellationToken ct)
        {
            // The internet site is consulted only with token credentials and when the current site
            // is an internet site; otherwise no extra connections are added.
            var internetSite = this.tokenCredentialsService.HasCredentials && this.siteService.CurrentSite.IsInternetSite
                                   ? this.internetSiteSettingService.GetInternetSite()
                                   : null;
            // The internet site's cameras are matched to the stored one by serial number; no match
            // leaves the list unchanged.
            var internetCamera = internetSite?.Cameras.FirstOrDefault(c => c.SerialNumber == camera.SerialNumber);
            if (internetCamera != null)
            {
                var connectionTasks = this.internetSiteConnectionService.GetConnections(internetCamera, ct);
                connections.AddRange(connectionTasks);
            }
        }

        private LoginConnectionInfo CreateLoginConnection(StoredCamera c, SecurityModeInfo securityModeInfo)
        {
            return new LoginConnectionInfo(
                CreateDeviceConnection(c, securityModeInfo),
                this.TryCreateTunnelConnectionInfo(c));
        }

        /// <summary>
        /// A camera without a tunnel gets null. Otherwise the stored NVR connection is used if
        /// present.
        /// </summary>
        private DeviceConnectionInfo TryCreateTunnelConnectionInfo(StoredCamera camera)
        {
            if (camera.Tunnel == null)
            {
                return null;
            }

            var deviceConnectionInfo = this.nvrStoredSettingService.TryGetDeviceConnectionInfo(camera.Tunnel.SerialNumber);
            if (deviceConnectionInfo == null)
            {
                Log.Warn($"Missing NVR {camera.Tunnel} for tunneling to device {camera.SerialNumber}.");
                // With no stored NVR, the tunnel's serial number fills both the serial and address
                // positions, and the NVR security mode is used.
                return new DeviceConnectionInfo(
                    camera.Tunnel.SerialNumber,
                    camera.Tunnel.SerialNumber,
                    this.securityModeService.GetNvrSecurityModeInfo(),
                    null);
            }

            return deviceConnectionInfo;
        }

        private static DeviceConnectionInfo CreateDeviceConnection(StoredCamera c, SecurityModeInfo securityModeInfo)
        {
            // The stored camera's tunnel goes into the device info, so the cache can later resolve
            // the tunnel serial. The IPv6 address is left null.
            return new DeviceConnectionInfo(c.SerialNumber, c.Address, securityModeInfo, null, c.Tunnel);
        }
    }
}
