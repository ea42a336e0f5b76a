/*
 * Installs and configures the Remote Access ACAP on a device, handing upload, removal,
 * configuration and connectivity work to injected services and turning their outcomes into a
 * RemoteAccessInstallationResult. The two install entry points first look up the device's ACAP
 * characteristics and return NotSupported when the ACAP is unsupported. InstallAndConfigureAsync
 * runs the full chain in this order: credential check, support check, already-configured check,
 * upload and start, then ConfigureAcapAsync. ReinstallAcapAsync removes an ACAP that is present
 * and then may rerun that chain. VAPIX failures in the characteristics lookup and in proxy setup
 * are logged and do not propagate.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Applications;
    using CameraCompanion.RemoteAccess.Installation.Private;
    using CameraCompanion.SignIn.SolmeBex.OAuth;
    using Axis.Vapix;

    internal class AcapInstallService : IAcapInstallService
    {
        /// <summary>
        /// Passed as the timeout to TestConnectivityAsync, and used only by
        /// WaitForRemoteAccessConnectionAsync after a remote upload.
        /// </summary>
        private static readonly TimeSpan ConnectivityTimeout = TimeSpan.FromSeconds(70);
        private readonly IAcapConfigurationCheckService acapConfigurationCheckService;
        private readonly IRemoteAccessAcapUploadRemoveService remoteAccessAcapUploadRemoveService;
        private readonly IConfigureRemoteAccessService configureRemoteAccessService;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IOnetimeSetupStatusService onetimeSetupStatusService;
        private readonly IAcapConnectionService acapConnectionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IRemoteAccessAcapStatusService remoteAccessAcapStatusService;
        private readonly IProxySettingsService proxySettingsService;
        private readonly CameraCompanion.Sites.ISiteService siteService;

        public AcapInstallService(IAcapConfigurationCheckService acapConfigurationCheckService, IRemoteAccessAcapUploadRemoveService remoteAccessAcapUploadRemoveService, IConfigureRemoteAccessService configureRemoteAccessService, IAcapCharacteristicsLookup acapCharacteristicsLookup, IOnetimeSetupStatusService onetimeSetupStatusService, IAcapConnectionService acapConnectionService, IRemoteAccessInformationService remoteAccessInformationService, ITokenCredentialsService tokenCredentialsService, IRemoteAccessAcapStatusService remoteAccessAcapStatusService, IProxySettingsService proxySettingsService, CameraCompanion.Sites.ISiteService siteService)
        {
            this.acapConfigurationCheckService = acapConfigurationCheckService;
            this.remoteAccessAcapUploadRemoveService = remoteAccessAcapUploadRemoveService;
            this.configureRemoteAccessService = configureRemoteAccessService;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.onetimeSetupStatusService = onetimeSetupStatusService;
            this.acapConnectionService = acapConnectionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.remoteAccessAcapStatusService = remoteAccessAcapStatusService;
            this.proxySettingsService = proxySettingsService;
            this.siteService = siteService;
        }

        public Task<RemoteAccessInstallationResult> InstallAndConfigureAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // The checks run in order, and the first one that fails decides the result. For
            // example, a signed-in user with an unsupported device gets NotSupported, and the
            // configuration check is never reached.
            return Log.Context(async () =>
            {
                Log.Info($"Installing Remote Access ACAP on {device}");

                // Only this entry point requires SolmeBex credentials; InstallAcapAsync and
                // ConfigureAcapAsync do not check them.
                if (!this.tokenCredentialsService.HasCredentials)
                {
                    Log.Info("Not signed in to SolmeBex, Remote Access ACAP will not be installed, {0}", device);
                    return RemoteAccessInstallationResult.Failed;
                }

                var characteristics = await this.GetAcapCharacteristicsAsync(device, ct);
                if (!characteristics.SupportsRemoteAccessAcap)
                {
                    return RemoteAccessInstallationResult.NotSupported;
                }

                // A device that already reports the ACAP as configured is left untouched: nothing
                // is uploaded and nothing is reconfigured.
                if (await this.acapConfigurationCheckService.IsAcapConfiguredAsync(device, ct))
                {
                    return RemoteAccessInstallationResult.AlreadyInstalled;
                }

                // The RemoteAccessStatus returned by the upload is not inspected here. Whether
                // configuration goes ahead is decided by the one-time-setup readiness check inside
                // ConfigureAcapAsync.
                await this.UploadAndStartAcapAsync(device, characteristics, ct);

                return await this.ConfigureAcapAsync(device, ct);
            });
        }

        public async Task<RemoteAccessInstallationResult> InstallAcapAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var acapCharacteristics = await this.GetAcapCharacteristicsAsync(device, ct);
            if (!acapCharacteristics.SupportsRemoteAccessAcap)
            {
                return RemoteAccessInstallationResult.NotSupported;
            }

            // For a device reached remotely, success is judged by the connectivity test after the
            // remote upload. For a local device it is judged by the status the upload-and-start
            // call returns, and only Running counts; for example, Error or NoContact yield Failed.
            if (await this.remoteAccessInformationService.IsRemoteAsync(device))
            {
                await this.UploadAcapRemoteleyAsync(device, acapCharacteristics, ct);
                return await this.WaitForRemoteAccessConnectionAsync(device, ct);
            }

            var result = await this.UploadAndStartAcapAsync(device, acapCharacteristics, ct);
            if (result == RemoteAccessStatus.Running)
            {
                Log.Info("Remote Access ACAP was successfully installed locally.");
                return RemoteAccessInstallationResult.Successfully;
            }

            Log.Warn("Failed to upload Remote Access ACAP. {0}", result);
            return RemoteAccessInstallationResult.Failed;
        }

        public async Task<RemoteAccessInstallationResult> ConfigureAcapAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            return await Log.Context(async () =>
            {
                Log.Info($"Configuring Remote Access ACAP on {device}");
                // When the ACAP is not ready for one-time setup, nothing is changed on the device:
                // proxy settings and setup are both skipped.
                if (!await this.onetimeSetupStatusService.IsAcapReadyForOneTimeSetupAsync(device, ct))
                {
                    return RemoteAccessInstallationResult.OnetimeSetupNotReady;
                }

                // SetAcapProxySettingsAsync swallows VAPIX failures, so the setup call below still
                // runs even if the proxy could not be set.
                await this.SetAcapProxySettingsAsync(device, ct);

                return await this.configureRemoteAccessService.SetupRemoteAccessAcapAsync(device, ct);
            });
        }

        public async Task<RemoteAccessInstallationResult> ReinstallAcapAsync(Device device, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // Any status other than NotInstalled triggers removal. That includes NoContact, Error
            // or NotSupported, which GetStatusAsync returns when it cannot read the ACAP's actual
            // state.
            if (await this.remoteAccessAcapStatusService.GetStatusAsync(device, ct) != RemoteAccessStatus.NotInstalled)
            {
                await this.remoteAccessAcapUploadRemoveService.RemoveAsync(device, ct);
            }
            
            // The reinstall runs only when the password is non-empty, differs from the default
            // credentials password, and the site service reports IsSraSupportedOnNewSite. It is
            // called with CancellationToken.None, so ct does not cancel it. Otherwise the ACAP
            // stays removed and Unknown is returned.
            if (password != CameraCompanion.Sites.Access.Password.DefaultCredentials.DefaultAxisPassword && !string.IsNullOrEmpty(password) && this.siteService.IsSraSupportedOnNewSite)
            {
                return await this.InstallAndConfigureAsync(device, CancellationToken.None);
            }

            return RemoteAccessInstallationResult.Unknown;
        }

        private async Task<RemoteAccessInstallationResult> WaitForRemoteAccessConnectionAsync(Device device, CancellationToken ct)
        {
            // The boolean from TestConnectivityAsync alone decides between Successfully and
            // Failed.
            if (await this.acapConnectionService.TestConnectivityAsync(device, ct, ConnectivityTimeout))
            {
                Log.Info("Remote Access ACAP was successfully installed remotely on device {0}", device);
                return RemoteAccessInstallationResult.Successfully;
            }

            Log.Warn("Failed to connect to Remote Access ACAP after remote installation on device {0}", device);
            return RemoteAccessInstallationResult.Failed;
        }

        private async Task UploadAcapRemoteleyAsync(Device device, AcapCharacteristics acapCharacteristics, CancellationToken ct)
        {
            await this.remoteAccessAcapUploadRemoveService.UploadRemotelyAsync(device, acapCharacteristics, ct);
        }

        private async Task<RemoteAccessStatus> UploadAndStartAcapAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct)
        {
            return await this.remoteAccessAcapUploadRemoveService.UploadStartAsync(device, characteristics, ct);
        }

        private async Task<AcapCharacteristics> GetAcapCharacteristicsAsync(Device device, CancellationToken ct)
        {
            try
            {
                return await this.acapCharacteristicsLookup.GetAcapCharacteristicsAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Error("Error getting parameters for the acap characteristics {0}. {1}", device, e);

                return new CameraCompanion.Devices.Applications.Private.Characteristics.UnknownArchitectureCharacteristics();
            }
        }

        private async Task SetAcapProxySettingsAsync(Device device, CancellationToken ct)
        {
            try
            {
                await this.proxySettingsService.SetAcapProxySettingsAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to set Remote Access ACAP proxy on {device}\n{e}");
            }
        }
    }
}
