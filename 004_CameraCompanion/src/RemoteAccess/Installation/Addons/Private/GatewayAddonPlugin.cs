/*
 * Installs a bundled gateway addon on a device when the addon is missing or older than the bundled
 * version. InstallApplicationAsync decides this from the caller's list of installed addons.
 * InstallAndStartAddonAsync then writes the embedded package to a temp file, installs and starts
 * it, and pauses briefly. A VapixException during install or start is logged as a warning and
 * swallowed, so the returned task still completes normally. The temp file is deleted whether or
 * not the install succeeds.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Addon;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Addons;
using CameraCompanion.Devices.Applications.Addons;
using Common.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class GatewayAddonPlugin : IAddonInstallationPlugin
    {
        private const string NvrGatewayAddonName = "axis-sultangateway";
        private const string NvrGatewayAddonFilename = "SultanGateway-linux-arm7-0.1.1.tar.gz";
        /// <summary>
        /// Must stay equal to the version in NvrGatewayAddonFilename, because the upgrade check
        /// compares installed versions against this value.
        /// </summary>
        private static readonly Version BundledAddonVersion = new Version(0, 1, 1);
        private const int Index = 1;

        private readonly IAssemblyResourceLoader assemblyResourceLoader;
        private readonly IAddonService addonService;
        private readonly IDelayService delayService;

        private static readonly TimeSpan PostOperationWait = TimeSpan.FromSeconds(1);

        public GatewayAddonPlugin(IAssemblyResourceLoader assemblyResourceLoader,
            IAddonService addonService, IDelayService delayService)
        {
            this.assemblyResourceLoader = assemblyResourceLoader;
            this.addonService = addonService;
            this.delayService = delayService;
        }

        public Task InstallApplicationAsync(Device device, IEnumerable<Addon> installedAddons, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(installedAddons, nameof(installedAddons));

            if (GetShouldUpgradeOrInstallAddon(installedAddons))
            {
                Log.Info($"Preparing to install and configure NVR gateway addon on {device}.");
                return InstallAndStartAddonAsync(device, ct);
            }
            Log.Info($"NVR gateway addon already installed on {device}.");
            return Task.CompletedTask;
        }

        private static bool GetShouldUpgradeOrInstallAddon(IEnumerable<Addon> installedAddons)
        {
            // The short-circuit matters: NeedToUpgradeAddon calls First, which would throw if the
            // addon were absent. It only runs once the Any check shows the addon is installed.
            return !installedAddons.Any(addon => addon.Id == NvrGatewayAddonName)
                   || NeedToUpgradeAddon(installedAddons);
        }

        private static bool NeedToUpgradeAddon(IEnumerable<Addon> installedAddons)
        {
            var installedVersionName = installedAddons.First(addon => addon.Id == NvrGatewayAddonName).VersionName;
            // Drops the first character of VersionName, so "v0.1.0" becomes 0.1.0, which is less
            // than 0.1.1 and triggers an upgrade. If what remains is not a valid version string,
            // the Version constructor throws.
            var installedVersion = new Version(installedVersionName.Substring(1, installedVersionName.Length - 1));

            return installedVersion < BundledAddonVersion;
        }

        private async Task InstallAndStartAddonAsync(Device device, CancellationToken ct)
        {
            var fileName = Path.GetTempFileName();
            var fileStream = assemblyResourceLoader.GetResourceStreamFromName(NvrGatewayAddonFilename);
            try
            {
                using (var stream = File.OpenWrite(fileName))
                    fileStream.CopyTo(stream);

                await addonService.InstallAsync(device, fileName, ct);
                await addonService.StartAsync(device, NvrGatewayAddonName, ct);
                // Gives the device a moment after start before success is logged; cancellation
                // through ct ends the wait early with an exception.
                await delayService.WaitAsync(PostOperationWait, ct);

                Log.Info($"Successfully installed and started NVR gateway addon on {device}.");
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to install NVR gateway addon on device: {device}. {e}");
            }
            finally
            {
                // Runs after success, after a caught failure and after an uncaught exception
                // alike.
                File.Delete(fileName);
            }
        }
    }
}
