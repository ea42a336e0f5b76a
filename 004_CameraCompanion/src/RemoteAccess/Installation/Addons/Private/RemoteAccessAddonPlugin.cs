/*
 * Reinstalls and configures a bundled remote-access addon on a device, but only when sign-in
 * credentials are present. InstallApplicationAsync first removes any existing copy, then installs
 * and starts the bundled package. Only when that step returns true does it call the configuration
 * service with a fixed redirect port. A VapixException during uninstall is logged at debug level
 * and ignored. One during install or start is logged as a warning and becomes a false result
 * rather than an exception.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Addon;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Addons;
using CameraCompanion.Devices.Applications.Addons;
using CameraCompanion.RemoteAccess.Installation.Private;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using Common.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class RemoteAccessAddonPlugin : IAddonInstallationPlugin
    {
        private static readonly TimeSpan PostOperationWait = TimeSpan.FromSeconds(5);
        private const int RemoteAccessRedirectWebPort = 8080;
        private const string RemoteAccessAddonName = "axis-remoteaccess";
        private const string RemoteAccessAddonFilename = "axis-remoteaccess_r1.17.0_cortexa9-neon.opk.tar.gz";
        /// <summary>
        /// Only used in log text; keep it in step with the version embedded in
        /// RemoteAccessAddonFilename.
        /// </summary>
        private const string AddonVersion = "1.17.0";

        private readonly IAssemblyResourceLoader assemblyResourceLoader;
        private readonly IConfigureRemoteAccessService configureRemoteAccessService;
        private readonly IAddonService addonService;
        private readonly IDelayService delayService;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public RemoteAccessAddonPlugin(IAssemblyResourceLoader assemblyResourceLoader,
                                       IConfigureRemoteAccessService configureRemoteAccessService,
                                       IAddonService addonService,
                                       IDelayService delayService,
                                       ITokenCredentialsService tokenCredentialsService)
        {
            this.assemblyResourceLoader = assemblyResourceLoader;
            this.configureRemoteAccessService = configureRemoteAccessService;
            this.addonService = addonService;
            this.delayService = delayService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task InstallApplicationAsync(Device device, IEnumerable<Addon> installedAddons, 
                                                  CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(installedAddons, nameof(installedAddons));

            // Without credentials the method returns before contacting the device, so no uninstall
            // or install happens.
            if (!tokenCredentialsService.HasCredentials)
            {
                Log.Info($"Not signed in to SolmeBex. Remote access will not be installed on {device}");
                return;
            }
            Log.Info($"Preparing to install and configure remote access {AddonVersion} on {device}.");
            // Removes any installed copy whatever its version, so every signed-in run ends with a
            // fresh install of the bundled package.
            await TryUninstallRemoteAccessAddOnIfExistAsync(device, installedAddons, ct);
            var operationSucceded = await InstallAndStartRemoteAccessAddOnAsync(device, ct);
            if (operationSucceded)
            {
                // Reached only after a successful install and start, so configuration never
                // targets a missing or stopped addon.
                var resultMessage = await configureRemoteAccessService.SetupRemoteAccessAddonAsync(device, RemoteAccessRedirectWebPort, ct);
                Log.Info($"Remote access configured on {device} with result {resultMessage}.");
            }
        }

        private async Task TryUninstallRemoteAccessAddOnIfExistAsync(Device device, IEnumerable<Addon> installedAddons, 
                                                                     CancellationToken ct)
        {
            try
            {
                // Uninstall is attempted only when the caller's list already shows the addon,
                // avoiding a call for an addon that is not there.
                var raAddonIsInstalled = installedAddons.Any(addon => addon.Id == RemoteAccessAddonName);
                if (raAddonIsInstalled)
                {
                    await addonService.UninstallAsync(device, RemoteAccessAddonName, ct);
                    // Waits after uninstalling so the device settles before the install begins.
                    await delayService.WaitAsync(PostOperationWait, ct);
                }
            }
            catch (VapixException e)
            {
                Log.Debug($"Failed to uninstall addon on {device}. {e}");
            }
        }

        private async Task<bool> InstallAndStartRemoteAccessAddOnAsync(Device device, CancellationToken ct)
        {
            // The package is copied to a temp file because the install call takes a file name
            // rather than a stream.
            var fileName = Path.GetTempFileName();
            var fileStream = assemblyResourceLoader.GetResourceStreamFromName(RemoteAccessAddonFilename);
            try
            {
                using (var stream = File.OpenWrite(fileName))
                    fileStream.CopyTo(stream);

                await addonService.InstallAsync(device, fileName, ct);
                await addonService.StartAsync(device, RemoteAccessAddonName, ct);
                await delayService.WaitAsync(PostOperationWait, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to install Remote Access addon on device: {device}. {e}");
                // The finally block still deletes the temp file before false reaches the caller.
                return false;
            }
            finally
            {
                File.Delete(fileName);
            }

            // Runs only when no exception occurred, after the temp file is already deleted.
            Log.Info($"Successfully installed and started remote access addon on {device}.");
            return true;
        }
    }
}
