/*
 * Manages the "axis-remoteaccess" addon on a device. It compares the bundled version with what is
 * installed, installs and starts the embedded package, starts and stops the addon, and uninstalls
 * it. Start and stop turn selected exceptions into a boolean result instead of throwing. Uninstall
 * passes every exception through to the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Addon;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Addons;
using CameraCompanion.Wrappers.Vapix.Addon;
using IAddonClientWrapper = CameraCompanion.Wrappers.Vapix.Addon.IAddonClientWrapper;
using Common.FileSystem;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class RemoteAccessAddonService : IRemoteAccessAddonService
    {
        /// <summary>
        /// Passed to the install-and-start call; it is longer than the one-second wait the gateway
        /// plugin uses.
        /// </summary>
        private static readonly TimeSpan PostOperationWait = TimeSpan.FromSeconds(10);
        /// <summary>
        /// The version in this filename and the one in BundledVersion are hard-coded separately, so
        /// both must change together.
        /// </summary>
        private const string RemoteAccessAddonFilename = "signed.axis-remoteaccess_r1.18.1_cortexa9hf-neon.opk.tar.gz";
        private readonly IAddonClientWrapper addonClientWrapper;
        private readonly IAddonService addonService;
        private readonly IBundledVersionParser bundledVersionParser;
        private readonly IAssemblyResourceLoader assemblyResourceLoader;

        [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling")]
        public RemoteAccessAddonService(IAddonClientWrapper addonClientWrapper, IAddonService addonService,
            IBundledVersionParser bundledVersionParser,
            IAssemblyResourceLoader assemblyResourceLoader)
        {
            this.addonClientWrapper = addonClientWrapper;
            this.addonService = addonService;
            this.bundledVersionParser = bundledVersionParser;
            this.assemblyResourceLoader = assemblyResourceLoader;
        }

        /// <summary>
        /// A new Version is parsed from "1.18.1" on every access.
        /// </summary>
        public Version BundledVersion => new Version("1.18.1");

        public async Task<BundledVersionStatus> GetBundledVersionStatusAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // Reads the installed list from the device on each call, whereas the plugins receive
            // that list from their caller.
            var installedAddons = await addonClientWrapper.ListInstalledAddonsAsync(device, ct);
            return bundledVersionParser.GetBundledVersionStatus("axis-remoteaccess", BundledVersion, installedAddons);
        }

        public async Task<bool> InstallAndStartBundledAddonAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info($"Preparing to install and configure remote access on {device}. {BundledVersion}");
            using (var stream = assemblyResourceLoader.GetResourceStreamFromName(RemoteAccessAddonFilename))
            {
                return await addonService.InstallAndStartBundledVersionAsync(device, "axis-remoteaccess", stream, PostOperationWait, ct);
            }
        }

        public async Task<bool> StartAddonAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info($"Preparing to start remote access on {device}. {BundledVersion}");

            try
            {
                // Only VapixProtocolException is turned into false; any other exception propagates
                // to the caller.
                await addonClientWrapper.StartAsync(device, "axis-remoteaccess", ct);
            }
            catch (VapixProtocolException e)
            {
                Log.Warn($"Failed to start the Remote Access Addon: {e.Message}");
                return false;
            }

            return true;
        }

        public async Task<bool> StopAddonAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info($"Preparing to stop remote access on {device}. {BundledVersion}");

            try
            {
                await addonClientWrapper.StopAsync(device, "axis-remoteaccess", ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to stop the Remote Access Addon: {e.Message}");
                return false;
            }
            catch (HttpRequestException e)
            {
                Log.Warn($"A request to stop the Remote Access returned: {e.Message}." +
                    $"If the call was made remotely it is likely that the addon was successfully stopped.");
                return true;
            }

            return true;
        }

        /// <summary>
        /// Has no argument check or exception handling, so failures from the wrapper reach the
        /// caller unchanged.
        /// </summary>
        public Task UninstallAsync(Device device, CancellationToken ct)
        {
            return addonClientWrapper.UninstallAsync(device, "axis-remoteaccess", ct);
        }
    }
}
