/*
 * Implements remote access configuration for the Addon application type, where the application is
 * handled on an NVR device found through the camera's tunnel information. Most operations first
 * map the camera to that device with TryGetDeviceAsync, which reads the tunnel serial number from
 * the connection info cache and looks it up in the NVR service. When that lookup fails, status
 * reads become NoContact, enable hooks return false and update status data is null. Status, start,
 * stop, install and connectivity calls then target the NVR device rather than the camera's device.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.RemoteAccess.Installation.Addons;
using Common.Mediating;
using JetBrains.Annotations;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessAddonConfigurationService : RemoteAccessConfigurationServiceBase
    {
        private readonly IRemoteAccessAddonService remoteAccessAddonService;
        private readonly IConnectivityService connectivityService;
        private readonly IRemoteAccessAddonStatusService remoteAccessAddonStatusService;
        /// <summary>
        /// Keyed by the camera's device. Its Tunnel entry supplies the serial number used to find
        /// the NVR device.
        /// </summary>
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INvrService nvrService;
        private readonly IRemoteAccessApplicationStartupDelay remoteAccessApplicationStartupDelay;
        private readonly IDelayService delayService;
        private readonly IRemoteAccessAddonInstallationService remoteAccessAddonInstallationService;


        public RemoteAccessAddonConfigurationService(
            IUpnpService upnpService,
            IMediator mediator,
            IRemoteAccessAddonService remoteAccessAddonService,
            IConnectivityService connectivityService,
            IRemoteAccessAddonStatusService remoteAccessAddonStatusService,
            INvrService nvrService,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IRemoteAccessUpgradeService remoteAccessUpgradeService,
            IRemoteAccessApplicationStartupDelay remoteAccessApplicationStartupDelay,
            IDelayService delayService, IRemoteAccessAddonInstallationService remoteAccessAddonInstallationService)
            : base(upnpService, mediator, remoteAccessUpgradeService)
        {
            this.remoteAccessAddonService = remoteAccessAddonService;
            this.connectivityService = connectivityService;
            this.remoteAccessAddonStatusService = remoteAccessAddonStatusService;
            this.nvrService = nvrService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.remoteAccessApplicationStartupDelay = remoteAccessApplicationStartupDelay;
            this.delayService = delayService;
            this.remoteAccessAddonInstallationService = remoteAccessAddonInstallationService;
        }

        public override RemoteAccessApplicationType RemoteAccessApplicationType => RemoteAccessApplicationType.Addon;

        /// <summary>
        /// Unlike the Acap variant, there is no user confirmation. If no NVR device can be found,
        /// the camera is marked NoContact with ticked and configurable true, and no stop is
        /// attempted. Otherwise the addon is stopped and the status is resynchronised.
        /// </summary>
        public override Task DisableRemoteAccessAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            return Log.Context(async () =>
            {
                Log.Info("Disabling Remote Access for camera: {0}", camera);

                // NOTE: Force disable of remote access if device can be retrieved
                await NotifyUpdateStatusOnCamerasAsync(camera, false, false, RemoteAccessStatus.Disabling);

                var device = await TryGetDeviceAsync(camera);
                if (device == null)
                {
                    await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.NoContact);
                    return;
                }

                await remoteAccessAddonService.StopAddonAsync(device, ct);
                await SyncWithApplicationStatusAsync(camera, ct);
            });
        }

        /// <summary>
        /// Returns null when the camera has no resolvable NVR device. Otherwise the data is built
        /// for that NVR device, not for the camera.
        /// </summary>
        protected override async Task<RemoteAccessUpdateStatusData> TryGetUpdateStatusDataAsync(Camera camera, bool ticked, bool configurable, RemoteAccessStatus status)
        {
            var device = await TryGetDeviceAsync(camera);
            if (device == null)
            {
                return null;
            }

            return new RemoteAccessUpdateStatusData(device, ticked, configurable, status);
        }

        protected override async Task EnableRemoteAccessAsync(Camera camera, CancellationToken ct)
        {
            await TryEnableRemoteAccessAsync(camera, ct);
        }

        /// <summary>
        /// Non-Running statuses, including NoContact from a failed lookup, are published and
        /// returned without a connectivity test. For Running, the device is resolved again after
        /// CheckingConnectivity is published. If this second lookup fails, the result is NoContact;
        /// otherwise it is Running or NoConnectivity, depending on whether the NVR can be reached
        /// remotely.
        /// </summary>
        protected override async Task<RemoteAccessStatus> CheckRemoteAccessConnectivityAsync(Camera camera, CancellationToken ct)
        {
            var status = await GetApplicationStatusAsync(camera, ct);
            if (status != RemoteAccessStatus.Running)
            {
                await NotifyUpdateStatusOnCamerasAsync(camera, status, ct);
                return status;
            }

            await NotifyUpdateStatusOnCamerasAsync(camera, false, false, RemoteAccessStatus.CheckingConnectivity);
            var device = await TryGetDeviceAsync(camera);
            if (device == null)
            {
                await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.NoContact);
                return RemoteAccessStatus.NoContact;
            }

            if (await connectivityService.CanConnectToNvrRemotelyAsync(device, ct))
            {
                await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.Running);
                return RemoteAccessStatus.Running;
            }

            await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.NoConnectivity);
            return RemoteAccessStatus.NoConnectivity;
        }

        /// <summary>
        /// Without an NVR device, no status query is made and NoContact is returned.
        /// </summary>
        protected override async Task<RemoteAccessStatus> GetApplicationStatusAsync(Camera camera, CancellationToken ct)
        {
            var nvrTunnel = await TryGetDeviceAsync(camera);
            var status = nvrTunnel != null ?
                await remoteAccessAddonStatusService.GetStatusAsync(nvrTunnel, ct) :
                RemoteAccessStatus.NoContact;

            return status;
        }

        /// <summary>
        /// A configure result of Successfully or AlreadyInstalled gives true. Any other result logs
        /// a warning and falls back to a full install through EnableFromNotInstalledStatusAsync,
        /// which resolves the device again. A missing device returns false without that fallback.
        /// </summary>
        protected override async Task<bool> EnableFromWaitingToBeConfiguredStatusAsync(Camera camera, CancellationToken ct)
        {
            var nvrTunnel = await TryGetDeviceAsync(camera);
            if (nvrTunnel == null)
            {
                return false;
            }

            var result = await remoteAccessAddonInstallationService.ConfigureAlreadyInstalledRemoteAccessAsync(nvrTunnel, ct);
            switch (result)
            {
                case RemoteAccessInstallationResult.Successfully:
                case RemoteAccessInstallationResult.AlreadyInstalled:
                    return true;
            }

            Log.Warn($"Could not configure Remote Access on {nvrTunnel}." +
                     $" Trying to reinstall the Remote Access Addon.");

            return await EnableFromNotInstalledStatusAsync(camera, ct);
        }

        protected override async Task<bool> EnableFromNotInstalledStatusAsync(Camera camera, CancellationToken ct)
        {
            var nvrTunnel = await TryGetDeviceAsync(camera);
            if (nvrTunnel == null)
            {
                return false;
            }

            Log.Info($"Installing and enabling remote access on {nvrTunnel}");
            // The installation service's own boolean is returned unchanged.
            return await remoteAccessAddonInstallationService.InstallAndConfigureBundledRemoteAccessAsync(nvrTunnel, ct);
        }

        /// <summary>
        /// The addon must start before the startup delay is waited, and a failed start returns
        /// false at once. The result is that of the base upgrade check, run against the NVR device.
        /// Unlike the Acap variant, there is no reinstall step.
        /// </summary>
        protected override async Task<bool> EnableFromStoppedStatusAsync(Camera camera, CancellationToken ct)
        {
            var nvrTunnel = await TryGetDeviceAsync(camera);
            if (nvrTunnel == null)
            {
                return false;
            }

            Log.Debug($"Enable remote access from stopped status for {nvrTunnel}");
            if (!await remoteAccessAddonService.StartAddonAsync(nvrTunnel, ct))
            {
                return false;
            }

            await delayService.WaitAsync(remoteAccessApplicationStartupDelay.Delay, ct);
            return await CheckAndUpgradeRemoteAccessApplicationAsync(nvrTunnel, ct);
        }

        /// <summary>
        /// Returns null in two cases: the cached connection info has no tunnel, or the NVR service
        /// does not know the tunnel's serial number. The cache lookup takes no cancellation token.
        /// </summary>
        [ItemCanBeNull]
        private async Task<Device> TryGetDeviceAsync(Camera camera)
        {
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(camera.Device);
            if (deviceConnectionInfo.Tunnel == null)
            {
                Log.Debug("Tunnel info number is null.");
                return null;
            }

            return nvrService.TryGetDevice(deviceConnectionInfo.Tunnel.SerialNumber, out var device) ? device : null;
        }
    }
}
