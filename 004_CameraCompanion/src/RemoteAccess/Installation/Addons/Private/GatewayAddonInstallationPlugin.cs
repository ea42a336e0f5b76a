/*
 * Installs the bundled gateway addon on a device when none is installed or the installed one is
 * older, then asks the gateway for its certificate thumbprint and caches it with the device serial
 * number. BundledVersion controls both the install decision and the name of the embedded package
 * resource. A failed install or start returns early without touching the cache. When the bundled
 * version is not newer, installation is skipped and the thumbprint is still fetched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Addon;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Addons;
using CameraCompanion.Devices.Applications.Addons;
using CameraCompanion.SecurityMode;
using Common.FileSystem;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class GatewayAddonInstallationPlugin : IAddonInstallationPlugin
    {
        /// <summary>
        /// Used both for the version comparison and to build the resource filename, so changing it
        /// requires a matching embedded package.
        /// </summary>
        private static readonly Version BundledVersion = new Version(0, 3, 16);
        private static readonly TimeSpan PostOperationWait = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Uses Major, Minor and Build, so version 0.3.16 gives
        /// "signed.SultanGateway-linux-arm7-0.3.16.tar.gz".
        /// </summary>
        private readonly string nvrGatewayAddonFilename = string.Format(CultureInfo.InvariantCulture, "signed.SultanGateway-linux-arm7-{0}.{1}.{2}.tar.gz", BundledVersion.Major, BundledVersion.Minor, BundledVersion.Build);

        private readonly IAssemblyResourceLoader assemblyResourceLoader;
        private readonly IAddonService addonService;
        private readonly IBundledVersionParser bundledVersionParser;
        private readonly IGatewayCertificateClient gatewayCertificateClient;
        private readonly ITrustedGatewayCertificateCache trustedGatewayCertificateCache;

        public GatewayAddonInstallationPlugin(IAssemblyResourceLoader assemblyResourceLoader, IAddonService addonService, IBundledVersionParser bundledVersionParser,
            IGatewayCertificateClient gatewayCertificateClient, ITrustedGatewayCertificateCache trustedGatewayCertificateCache)
        {
            this.assemblyResourceLoader = assemblyResourceLoader;
            this.addonService = addonService;
            this.bundledVersionParser = bundledVersionParser;
            this.gatewayCertificateClient = gatewayCertificateClient;
            this.trustedGatewayCertificateCache = trustedGatewayCertificateCache;
        }

        public async Task InstallApplicationAsync(Device device, IEnumerable<Axis.Vapix.Addon.Addon> installedAddons, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(installedAddons, nameof(installedAddons));

            var bundledVersionStatus = bundledVersionParser.GetBundledVersionStatus(NvrGatewayAddonConstants.AddonId, BundledVersion, installedAddons);
            // Only these two statuses trigger an install; every other status is treated as already
            // installed.
            if (bundledVersionStatus == BundledVersionStatus.NewerThanInstalled || bundledVersionStatus == BundledVersionStatus.NoneInstalled)
            {
                Log.Info($"Preparing to install and configure gateway {BundledVersion} on {device}.");
                bool isInstalled = await InstallAndStartAddonAsync(device, ct);
                if (!isInstalled)
                {
                    Log.Warn($"Failed to install or start the gateway on {device}");

                    return;
                }
            }
            else
            {
                Log.Info($"Gateway addon already installed on {device}. {BundledVersion}.");
            }

            // Reached after a successful install and also when no install was needed, so the cache
            // entry is refreshed on every run that does not fail.
            await AddGatewayCertificateThumbprintToCacheAsync(device, ct);
        }

        private async Task<bool> InstallAndStartAddonAsync(Device device, CancellationToken ct)
        {
            // The await sits inside the using block, so the resource stream stays open until the
            // install task has completed.
            using (var stream = assemblyResourceLoader.GetResourceStreamFromName(nvrGatewayAddonFilename))
            {
                return await addonService.InstallAndStartBundledVersionAsync(device, NvrGatewayAddonConstants.AddonId, stream, PostOperationWait, ct);
            }
        }

        private async Task AddGatewayCertificateThumbprintToCacheAsync(Device device, CancellationToken ct)
        {
            Log.Info("Retrieving certificate thumbprint from gateway.");
            var getThumbprintResponse = await gatewayCertificateClient.GetThumbprintAsync(device, ct);
            // On failure only a warning is logged; no exception is thrown and the cache keeps
            // whatever it held before.
            if (!getThumbprintResponse.TryGetResponse(out string thumbprint))
            {
                Log.Warn($"Failed to get certificate thumbprint from {device}.");

                return;
            }

            trustedGatewayCertificateCache.AddOrUpdate(new CertificateInfo(device.SerialNumber, thumbprint));
            Log.Info($"Gateway certificate thumbprint: {thumbprint}, added to cache.");
        }
    }
}
