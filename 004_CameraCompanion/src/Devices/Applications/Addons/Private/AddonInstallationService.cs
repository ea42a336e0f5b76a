/*
 * Installs addons on recorder devices. For each distinct device it checks whether the product
 * type, and for some types the reported architecture, allows addons. It then lists the addons
 * already on the device once and passes that list to every registered installation plugin in turn.
 * Devices are processed concurrently, while plugins for one device run one after another. NVR and
 * VAPIX failures for a device are logged as warnings and swallowed, so one failing device does not
 * fault the combined task; other exceptions propagate.
 */
namespace CameraCompanion.Devices.Applications.Addons.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;

    using CameraCompanion.Devices.Chipset;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
    using CameraCompanion.Wrappers.Vapix.Addon;
    using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation;

    internal class AddonInstallationService : IAddonInstallationService
    {
        private readonly IAddonClientWrapper addonClientWrapper;
        private readonly IEnumerable<IAddonInstallationPlugin> addonInstallationPlugins;
        private readonly IBasicDeviceInformationClientWrapper basicDeviceInformationClientWrapper;

        public AddonInstallationService(
            IAddonClientWrapper addonClientWrapper,
            IEnumerable<IAddonInstallationPlugin> addonInstallationPlugins,
            IBasicDeviceInformationClientWrapper basicDeviceInformationClientWrapper)
        {
            this.addonClientWrapper = addonClientWrapper;
            this.addonInstallationPlugins = addonInstallationPlugins;
            this.basicDeviceInformationClientWrapper = basicDeviceInformationClientWrapper;
        }

        public Task InstallAndConfigureAsync(IEnumerable<Device> devices, ProductType productType, CancellationToken ct)
        {
            // Distinct uses Device's default equality to drop repeated entries. Task.WhenAll
            // completes only after every per-device task has finished.
            return Task.WhenAll(devices.Distinct().Select(d => this.InstallAndConfigureAsync(d, productType, ct)));
        }

        public async Task InstallAndConfigureAsync(Device device, ProductType productType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                if (!await this.DoesProductSupportAddonsAsync(device, productType, ct))
                {
                    Log.Info($"Addons not supported on {device}.");
                    return;
                }

                Log.Info($"Installing addons on {device}.");

                // The list is fetched once before the loop, so every plugin receives the same
                // snapshot. An addon installed by an earlier plugin does not appear in what later
                // plugins see.
                var existingAddons = await this.ListInstalledAddonsAsync(device, ct);
                foreach (var installationPlugin in this.addonInstallationPlugins)
                {
                    // Plugins are awaited one at a time, so plugins on the same device never
                    // overlap, and they run in the order of the injected enumeration.
                    await installationPlugin.InstallApplicationAsync(device, existingAddons, ct);
                }
            }
            catch (NvrException ex)
            {
                Log.Warn($"Failed to install and configure addons for {device}. {ex}.");
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to install and configure addons for {device}. {ex}.");
            }
        }

        /// <summary>
        /// Unknown, Camera and DoorStation never get addons. PritaRo depends on the architecture
        /// reported by the device, which costs a network call. Any other enum value throws
        /// ArgumentOutOfRangeException, which InstallAndConfigureAsync does not catch.
        /// </summary>
        private async Task<bool> DoesProductSupportAddonsAsync(Device device, ProductType productType, CancellationToken ct)
        {
            switch (productType)
            {
                case ProductType.Unknown:
                case ProductType.Camera:
                case ProductType.DoorStation:
                    return false;
                case ProductType.PritaRo:
                    return IsCompanionRecorderArchitecture((await this.basicDeviceInformationClientWrapper.GetAllPropertiesAsync(device, ct)).Architecture);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(productType), productType, string.Format(CultureInfo.InvariantCulture, "Product type not supported"));
            }
        }

        private static bool IsCompanionRecorderArchitecture(string architecture)
        {
            // Matching against the ArmV7Hf name ignores case, so "armv7hf" and "ARMV7HF" both
            // qualify.
            return architecture.Equals(Architecture.ArmV7Hf.ToInvariantString(), System.StringComparison.OrdinalIgnoreCase);
        }

        private Task<IEnumerable<Axis.Vapix.Addon.Addon>> ListInstalledAddonsAsync(Device device, CancellationToken ct)
        {
            return this.addonClientWrapper.ListInstalledAddonsAsync(device, ct);
        }
    }
}
