/*
 * Implements remote access configuration for the Acap application type on top of
 * RemoteAccessConfigurationServiceBase, addressing the application directly through the camera's
 * own device. Status is read from the Acap status service, enabling goes through the base class's
 * TryEnableRemoteAccessAsync, and the protected EnableFrom... overrides handle each starting
 * status with the install, configure and start/stop services. Progress is published through the
 * base class's notification methods: interim statuses such as Disabling or CheckingConnectivity
 * are sent with ticked and configurable false, and the final results of a connectivity check with
 * both true.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.RemoteAccess.Installation.Acap;
using Common.Mediating;

using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessAcapConfigurationService : RemoteAccessConfigurationServiceBase
    {
        private readonly IRemoteAccessAcapStatusService remoteAccessAcapStatusService;
        /// <summary>
        /// Upper bound handed to the connectivity test in the Running branch of
        /// CheckRemoteAccessConnectivityAsync, 40 seconds per check.
        /// </summary>
        private readonly TimeSpan remoteConnectivityCheckTimeout = TimeSpan.FromSeconds(40);
        private readonly IRemoteAccessStartStopService remoteAccessStartStopService;
        private readonly IAcapInstallService acapInstallService;
        private readonly IRemoteAccessWarningService remoteAccessWarningService;
        private readonly IAcapConnectionService acapConnectionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IRemoteAccessApplicationStartupDelay remoteAccessApplicationStartupDelay;
        private readonly IDelayService delayService;

        public RemoteAccessAcapConfigurationService(
            IRemoteAccessAcapStatusService remoteAccessAcapStatusService,
            IRemoteAccessStartStopService remoteAccessStartStopService,
            IAcapInstallService acapInstallService,
            IRemoteAccessWarningService remoteAccessWarningService,
            IAcapConnectionService acapConnectionService,
            IRemoteAccessInformationService remoteAccessInformationService,
            IUpnpService upnpService, IMediator mediator,
            IRemoteAccessApplicationStartupDelay remoteAccessApplicationStartupDelay,
            IDelayService delayService,
            IRemoteAccessUpgradeService remoteAccessUpgradeService) : base(upnpService, mediator, remoteAccessUpgradeService)
        {
            this.remoteAccessAcapStatusService = remoteAccessAcapStatusService;
            this.remoteAccessStartStopService = remoteAccessStartStopService;
            this.acapInstallService = acapInstallService;
            this.remoteAccessWarningService = remoteAccessWarningService;
            this.acapConnectionService = acapConnectionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.remoteAccessApplicationStartupDelay = remoteAccessApplicationStartupDelay;
            this.delayService = delayService;
        }

        public override RemoteAccessApplicationType RemoteAccessApplicationType => RemoteAccessApplicationType.Acap;

        /// <summary>
        /// Stops the application only after the user confirms through the warning service, which is
        /// told whether the camera is reached remotely. If the user declines, nothing is stopped
        /// and no status is published. The argument check runs synchronously, before the logged
        /// context is entered.
        /// </summary>
        public override Task DisableRemoteAccessAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            return Log.Context(async () =>
            {
                Log.Info("Disabling Remote Access for device: {0}", camera.Device);

                var isRemote = await remoteAccessInformationService.IsRemoteAsync(camera);
                var remoteAccessDisabled = remoteAccessWarningService.DisableRemoteAccessConfirmedByUser(isRemote);
                if (remoteAccessDisabled)
                {
                    // Disabling is published before the stop call, and the follow-up sync runs
                    // only after the stop has completed.
                    await NotifyUpdateStatusOnCamerasAsync(camera, false, false, RemoteAccessStatus.Disabling);
                    await remoteAccessStartStopService.StopAsync(camera.Device, ct);

                    await SyncWithApplicationStatusAsync(camera, ct);
                }
            });
        }

        /// <summary>
        /// Never returns null here and completes synchronously, because the data is built from the
        /// camera itself; the Addon variant needs a resolved NVR device and can return null.
        /// </summary>
        protected override Task<RemoteAccessUpdateStatusData> TryGetUpdateStatusDataAsync(Camera camera, bool ticked, bool configurable, RemoteAccessStatus status)
        {
            return Task.FromResult(new RemoteAccessUpdateStatusData(camera, ticked, configurable, status));
        }

        protected override async Task EnableRemoteAccessAsync(Camera camera, CancellationToken ct)
        {
            await TryEnableRemoteAccessAsync(camera, ct);
        }

        protected override async Task<RemoteAccessStatus> CheckRemoteAccessConnectivityAsync(Camera camera, CancellationToken ct)
        {
            var status = await GetApplicationStatusAsync(camera, ct);

            // Only a Running application is tested for connectivity. Any other status, for example
            // Stopped, is published through the status overload and returned unchanged.
            if (status == RemoteAccessStatus.Running)
            {
                await NotifyUpdateStatusOnCamerasAsync(camera, false, false, RemoteAccessStatus.CheckingConnectivity);
                if (await acapConnectionService.TestConnectivityAsync(camera.Device, ct, remoteConnectivityCheckTimeout))
                {
                    await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.Running);
                    return RemoteAccessStatus.Running;
                }

                await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.NoConnectivity);
                return RemoteAccessStatus.NoConnectivity;
            }

            await NotifyUpdateStatusOnCamerasAsync(camera, status, ct);
            return status;
        }

        protected override async Task<RemoteAccessStatus> GetApplicationStatusAsync(Camera camera, CancellationToken ct)
        {
            return await remoteAccessAcapStatusService.GetStatusAsync(camera.Device, ct);
        }

        /// <summary>
        /// Only Successfully counts. AlreadyInstalled or any other result gives false, unlike
        /// EnableFromNotInstalledStatusAsync.
        /// </summary>
        protected override async Task<bool> EnableFromWaitingToBeConfiguredStatusAsync(Camera camera, CancellationToken ct)
        {
            var result = await acapInstallService.ConfigureAcapAsync(camera.Device, ct);
            return result == RemoteAccessInstallationResult.Successfully;
        }

        protected override async Task<bool> EnableFromNotInstalledStatusAsync(Camera camera, CancellationToken ct)
        {
            Log.Info($"Installing and enabling remote access on {camera.Device}");
            var result = await acapInstallService.InstallAndConfigureAsync(camera.Device, ct);
            // An application that is already present counts as success, so both results return
            // true.
            return result == RemoteAccessInstallationResult.Successfully ||
                   result == RemoteAccessInstallationResult.AlreadyInstalled;
        }

        /// <summary>
        /// Starts the application, waits for the injected startup delay, runs the base upgrade
        /// check, then installs and configures again. A failed upgrade check, or
        /// OnetimeSetupNotReady or Failed from the last step, returns false. Otherwise the result
        /// depends on the status that StartAsync returned before the wait. Example: StartAsync
        /// gives Running and installation gives AlreadyInstalled, so the result is true; StartAsync
        /// gives Stopped and installation gives Successfully, so the result is false.
        /// </summary>
        protected override async Task<bool> EnableFromStoppedStatusAsync(Camera camera, CancellationToken ct)
        {
            Log.Debug($"Enable remote access from stopped status for {camera.Device}");
            var status = await remoteAccessStartStopService.StartAsync(camera.Device, ct);

            // Waits before the upgrade check so that the check runs against the started
            // application.
            await delayService.WaitAsync(remoteAccessApplicationStartupDelay.Delay, ct);

            if (!await CheckAndUpgradeRemoteAccessApplicationAsync(camera.Device, ct))
            {
                return false;
            }

            var installationResult = await acapInstallService.InstallAndConfigureAsync(camera.Device, ct);
            if (installationResult == RemoteAccessInstallationResult.OnetimeSetupNotReady ||
                installationResult == RemoteAccessInstallationResult.Failed)
            {
                return false;
            }

            return status == RemoteAccessStatus.Running;
        }
    }
}
