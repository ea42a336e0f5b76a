/*
 * Prepares NVR devices before storage configuration. For each device it mounts the disk, enables
 * HTTPS when the firmware allows it, prepares the device for IPv6 storage and then sets its date
 * and time. The list overload runs the per-device installs concurrently. A failed firmware lookup
 * only skips the HTTPS step instead of failing the install.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.Nvr.System;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Devices.TimeSettings.Private.Installation;
using JetBrains.Annotations;
using Axis.Vapix;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
    [UsedImplicitly]
    internal class NvrConfigurationService : INvrConfigurationService
    {
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;
        private readonly INvrTimeInstallation        nvrTimeInstallation;
        private readonly IHttpsConfigurationService  httpsConfigurationService;
        private readonly INvrSystemService           nvrSystemService;
        private readonly IDiskService                diskService;

        // The constructor the RequiredArgsConstructor generator made from the readonly fields, in their order.
        public NvrConfigurationService(INvrIpv6InstallationService nvrIpv6InstallationService, INvrTimeInstallation nvrTimeInstallation,
                                       IHttpsConfigurationService httpsConfigurationService, INvrSystemService nvrSystemService,
                                       IDiskService diskService)
        {
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
            this.nvrTimeInstallation = nvrTimeInstallation;
            this.httpsConfigurationService = httpsConfigurationService;
            this.nvrSystemService = nvrSystemService;
            this.diskService = diskService;
        }

        public Task InstallAsync(IReadOnlyList<Device> nvrDevices, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevices, nameof(nvrDevices));

            // An empty list returns an already completed task, so nothing is logged at info level
            // and no service is called.
            if (!nvrDevices.Any())
            {
                Log.Debug("No NVR devices to install.");
                return Task.CompletedTask;
            }

            Log.Info($"Running pre storage configuration on {string.Join(", ", nvrDevices)}");
            // Devices install in parallel, and WhenAll completes only after every device finishes.
            // A fault in one device does not stop the others, and it surfaces when the returned
            // task is awaited.
            return Task.WhenAll(nvrDevices.Select(d => InstallAsync(d, ct)));
        }

        public async Task InstallAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // Each step is awaited in turn, so an exception from any step skips the later steps
            // for that device only.
            await diskService.MountDiskAsync(device, ct);
            await ConfigureHttpsAsync(device);
            await nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(device, ct);
            // The time step gets CancellationToken.None, so cancelling ct does not stop it once
            // the earlier steps are done.
            await nvrTimeInstallation.SetDateTimeAsync(device, CancellationToken.None);
        }

        private async Task ConfigureHttpsAsync(Device device)
        {
            // Firmware that is not supported, or that could not be read, skips HTTPS without
            // raising an error.
            if (!await IsHttpsSupportedAsync(device))
            {
                return;
            }

            await httpsConfigurationService.ConfigureHttpsAsync(ProductType.PritaRo, device);
        }

        private async Task<bool> IsHttpsSupportedAsync(Device device)
        {
            try
            {
                // The firmware lookup also ignores ct, because this path has no token to pass on.
                var firmwareVersion         = (await nvrSystemService.GetFirmwareVersionAsync(device, CancellationToken.None)).ToString();
                // Only a Supported status enables HTTPS; any other status returned by the checker
                // gives false.
                var isHttpsSupportedVersion = SupportedFirmwareVersionChecker.IsHttpsSupported(firmwareVersion, ProductType.PritaRo)
                                              == FirmwareVersionStatus.Supported;
                return isHttpsSupportedVersion;
            }
            catch (NvrException exception)
            {
                // NvrException and VapixException are logged and become false, so the install goes
                // on without HTTPS. Other exception types still propagate to InstallAsync.
                Log.Warn($"Error while trying to retrieve NVR firmware version from: {device}. {exception}.");
                return false;
            }
            catch (VapixException e)
            {
                Log.Warn($"Could not configure HTTPS for {device}. {e}.");
                return false;
            }
        }
    }
}
