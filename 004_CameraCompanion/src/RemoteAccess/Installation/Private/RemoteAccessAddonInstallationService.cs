/*
 * Installs the bundled remote access add-on on an NVR device and then configures it. Nothing
 * happens unless token credentials are present. The install removes any installed version of the
 * add-on and pauses after that removal. It then installs and starts the bundled add-on and finally
 * runs setup with a fixed redirect web port. The installed add-on list can be fetched from the
 * device or passed in by the caller, and both paths end in the same routine. The full install path
 * returns a boolean, while configuration alone returns a RemoteAccessInstallationResult.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Addon;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Addons;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.RemoteAccess.Installation.Addons;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.Wrappers.Vapix.Addon;
using IAddonClientWrapper = CameraCompanion.Wrappers.Vapix.Addon.IAddonClientWrapper;

namespace CameraCompanion.RemoteAccess.Installation.Private
{
    internal class RemoteAccessAddonInstallationService : IRemoteAccessAddonInstallationService
    {
        /// <summary>
        /// Port handed to SetupRemoteAccessAddonAsync on every configuration call.
        /// </summary>
        private const int RemoteAccessRedirectWebPort = 8080;
        /// <summary>
        /// Pause taken after an uninstall before installing again; it goes through delayService so
        /// the cancellation token can cut it short.
        /// </summary>
        private static readonly TimeSpan PostOperationWait = TimeSpan.FromSeconds(5);
        private readonly IRemoteAccessAddonService remoteAccessAddonService;
        private readonly IConfigureRemoteAccessService configureRemoteAccessService;
        private readonly IDelayService delayService;
        private readonly IAddonClientWrapper addonClientWrapper;
        private readonly IBundledVersionParser bundledVersionParser;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public RemoteAccessAddonInstallationService(IRemoteAccessAddonService remoteAccessAddonService,
            IConfigureRemoteAccessService configureRemoteAccessService,
            IDelayService delayService, IAddonClientWrapper addonClientWrapper,
            IBundledVersionParser bundledVersionParser, ITokenCredentialsService tokenCredentialsService)
        {
            this.remoteAccessAddonService = remoteAccessAddonService;
            this.configureRemoteAccessService = configureRemoteAccessService;
            this.delayService = delayService;
            this.addonClientWrapper = addonClientWrapper;
            this.bundledVersionParser = bundledVersionParser;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        /// <summary>
        /// Lists the add-ons currently installed on the device and hands them to the main overload,
        /// so the uninstall check sees the device's live state.
        /// </summary>
        public async Task<bool> InstallAndConfigureBundledRemoteAccessAsync(Device nvrDevice, CancellationToken ct)
        {
            var installedAddons = await addonClientWrapper.ListInstalledAddonsAsync(nvrDevice, ct);
            return await InstallAndConfigureBundledRemoteAccessAsync(nvrDevice, installedAddons, ct);
        }

        /// <summary>
        /// Returns true only when install-and-start succeeded and configuration then reported
        /// Successfully. For example, a successful install with failed configuration yields false,
        /// and a failed install yields false without configuring. NvrException and VapixException
        /// are logged and become false; other exceptions, including cancellation, reach the caller.
        /// </summary>
        public async Task<bool> InstallAndConfigureBundledRemoteAccessAsync(Device nvrDevice, IEnumerable<Addon> installedAddons,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNull(installedAddons, nameof(installedAddons));

            // Without credentials the device is left untouched, not even the uninstall step runs.
            if (!tokenCredentialsService.HasCredentials)
            {
                Log.Info($"Not signed in to SolmeBex. Remote access will not be installed on {nvrDevice}");
                return false;
            }

            try
            {
                Log.Info($"Installing remote Access Addon on {nvrDevice}.");
                // VapixException failures are swallowed inside the uninstall step, so a stale
                // add-on does not stop the fresh install attempt.
                await TryUninstallRemoteAccessAddOnIfExistAsync(nvrDevice, installedAddons, ct);
                var success = await remoteAccessAddonService.InstallAndStartBundledAddonAsync(nvrDevice, ct);

                // The && short-circuits, so configuration runs only after a successful install.
                if (success && await ConfigureAlreadyInstalledRemoteAccessAsync(nvrDevice, ct) != RemoteAccessInstallationResult.Successfully)
                {
                    return false;
                }

                return success;
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to install and configure addons for {nvrDevice}. {exception}.");
            }
            catch (VapixException exception)
            {
                Log.Warn($"Failed to install and configure addons for {nvrDevice}. {exception}.");
            }

            return false;
        }

        /// <summary>
        /// Passes the fixed redirect port to the configuration service and returns its result
        /// unchanged after logging; it can be called on its own when the add-on is already present.
        /// </summary>
        public async Task<RemoteAccessInstallationResult> ConfigureAlreadyInstalledRemoteAccessAsync(Device nvrDevice,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            
            var result = await configureRemoteAccessService.SetupRemoteAccessAddonAsync(nvrDevice, RemoteAccessRedirectWebPort, ct);
            Log.Info($"Remote access configured on {nvrDevice} with result {result}.");
            return result;
        }

        /// <summary>
        /// Compares the installed list with the bundled version under the add-on id. Any status
        /// other than NoneInstalled triggers an uninstall followed by the post-operation wait.
        /// </summary>
        private async Task TryUninstallRemoteAccessAddOnIfExistAsync(Device device, IEnumerable<Addon> installedAddons, CancellationToken ct)
        {
            try
            {
                var status = bundledVersionParser.GetBundledVersionStatus("axis-remoteaccess",
                    remoteAccessAddonService.BundledVersion, installedAddons);
                if (status != BundledVersionStatus.NoneInstalled)
                {
                    await remoteAccessAddonService.UninstallAsync(device, ct);
                    await delayService.WaitAsync(PostOperationWait, ct);
                }
            }
            catch (VapixException exception)
            {
                // Logged only at debug level; the caller goes on with installation regardless.
                Log.Debug($"Failed to uninstall addon on {device}. {exception}");
            }
        }
    }
}
